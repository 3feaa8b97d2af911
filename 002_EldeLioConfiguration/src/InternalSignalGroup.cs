/*
 * Logger element whose creation and pre-delete hooks each only hand on to the matching children
 * helper, InitAfterUserCreateForChildren or CleanupBeforeUserDeleteForChildren, with no further
 * logic.
 */
using System.Diagnostics.CodeAnalysis;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Acquisition.MalApiEx;
using EldeLio.Configuration.Properties;

namespace EldeLio
{
    public class InternalSignalGroup : LoggerObject
    {
        [ExcludeFromCodeCoverage]
        public override void InitAfterUserCreate()
        {
            this.InitAfterUserCreateForChildren();
        }

        [ExcludeFromCodeCoverage]
        public override void CleanupBeforeUserDelete()
        {
            this.CleanupBeforeUserDeleteForChildren();
        }
    }
}
