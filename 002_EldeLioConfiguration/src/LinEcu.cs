/*
 * Logger element that overrides only the pre-delete hook, passing it on through
 * CleanupBeforeUserDeleteForChildren.
 */
using System.Diagnostics.CodeAnalysis;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Acquisition.MalApiEx;

namespace EldeLio
{
    public class LinEcu : LoggerObject
    {
        [ExcludeFromCodeCoverage]
        public override void CleanupBeforeUserDelete()
        {
            this.CleanupBeforeUserDeleteForChildren();
        }
    }
}
