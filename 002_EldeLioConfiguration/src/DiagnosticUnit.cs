/*
 * Groups diagnostic children and, before a user delete, passes the cleanup on to them.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System.Diagnostics.CodeAnalysis;

namespace EldeLio
{
    public class DiagnosticUnit : LoggerObject
    {
        [ExcludeFromCodeCoverage]
        public override void CleanupBeforeUserDelete()
        {
            CleanupBeforeUserDeleteForChildren();
        }
    }
}
