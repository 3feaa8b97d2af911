/*
 * Logger element whose creation and pre-delete hooks each just call the children helper,
 * InitAfterUserCreateForChildren or CleanupBeforeUserDeleteForChildren respectively.
 */
using System.Diagnostics.CodeAnalysis;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Acquisition.MalApiEx;
using EldeLio.Configuration.Properties;

namespace EldeLio
{
    public class MessageListCanDb : LoggerObject
    {
        public override void InitAfterUserCreate()
        {
            this.InitAfterUserCreateForChildren();
        }

        public override void CleanupBeforeUserDelete()
        {
            this.CleanupBeforeUserDeleteForChildren();
        }
    }
}
