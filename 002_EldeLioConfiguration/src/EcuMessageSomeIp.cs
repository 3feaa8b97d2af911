/*
 * Logger object for a message node whose only own behaviour is cleaning up its children before a
 * user delete.
 */
using System.Diagnostics.CodeAnalysis;

using EldeLio.Configuration;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class EcuMessageSomeIp : LoggerObject
    {
        [ExcludeFromCodeCoverage]
        public override void CleanupBeforeUserDelete()
        {
            CleanupBeforeUserDeleteForChildren();
        }
    }
}
