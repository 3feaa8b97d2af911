/*
 * Logger element overriding only the pre-delete hook, which calls
 * CleanupBeforeUserDeleteForChildren.
 */
using System.Diagnostics.CodeAnalysis;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class Pdu : LoggerObject
    {
        [ExcludeFromCodeCoverage]
        public override void CleanupBeforeUserDelete()
        {
            this.CleanupBeforeUserDeleteForChildren();
        }
    }
}
