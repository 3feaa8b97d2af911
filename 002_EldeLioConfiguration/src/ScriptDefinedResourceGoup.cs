/*
 * Resource-group node that sets noPrioritySorting to true after user creation and after load,
 * before calling the base step, but only when its MAL type is ScriptsTriggerGroupsGroup; deleting
 * it cleans up its children.
 */
using ResourceManager = EldeLio.Configuration.Properties.Resources;

namespace EldeLio
{
    /// <summary>
    /// Represents Script element: ScriptDefinedResourceGoup (Note: named as it is defined in IPEmotion.Acquisition non EldeLio)
    /// </summary>
    public class ScriptDefinedResourceGoup : LoggerObject
    {
        public override void InitAfterUserCreate()
        {
            if (MalNode.TypeName == "ScriptsTriggerGroupsGroup")
            {
                MalNode.WriteParameterValue("noPrioritySorting", true);
            }
            base.InitAfterUserCreate();
        }

        public override void InitAfterLoad()
        {
            // Repeated on load so that loaded nodes lacking the flag also get it.
            if (MalNode.TypeName == "ScriptsTriggerGroupsGroup")
            {
                MalNode.WriteParameterValue("noPrioritySorting", true);
            }
            base.InitAfterLoad();
        }

        public override void CleanupBeforeUserDelete()
        {
            CleanupBeforeUserDeleteForChildren();
        }
       
    }
}
