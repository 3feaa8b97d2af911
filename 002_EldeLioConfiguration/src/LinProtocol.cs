/*
 * Logger element that implements ISupportSubConfig and overrides only the pre-delete hook, which
 * calls CleanupBeforeUserDeleteForChildren, so creation keeps the base behaviour.
 */
using System.Diagnostics.CodeAnalysis;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Acquisition.MalApiEx;
using EldeLio.Configuration.HelperClasses;
using ErrorHandling = CALVETIX.IPEmotion.Acquisition.MalApiEx.ErrorHandling;


namespace EldeLio
{
    public class LinProtocol : LoggerObject, ISupportSubConfig
    {
        [ExcludeFromCodeCoverage]
        public override void CleanupBeforeUserDelete()
        {
            this.CleanupBeforeUserDeleteForChildren();
        }
    }
}
