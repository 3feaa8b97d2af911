/*
 * Logger element whose only override is the pre-delete hook, which it routes straight to
 * CleanupBeforeUserDeleteForChildren.
 */
using System.Diagnostics.CodeAnalysis;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Acquisition.MalApiEx;
using EldeLio.Configuration.Properties;

namespace EldeLio
{
    public class LinMessageCanDb : LoggerObject
    {
        [ExcludeFromCodeCoverage]
        public override void CleanupBeforeUserDelete()
        {
            this.CleanupBeforeUserDeleteForChildren();
        }
    }
}
