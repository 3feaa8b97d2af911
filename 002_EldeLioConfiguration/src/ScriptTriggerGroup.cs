using System;
using EldeLio.Configuration.Properties;
using CALVETIX.Acquisition;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using LantavioUtilities;

namespace EldeLio
{
    /// <summary>
    /// Represents Script element: ScriptTriggerGroup
    /// </summary>
    public class ScriptTriggerGroup : ScriptTrigger, ITriggerLinkContainer, ICustomLinkContainer, IPatchAfterLoad
    {
        /// <summary>
        /// wrapper for parameter in MAL-Node
        /// combination mode of the group (or / and)
        /// </summary>
        public Script.DefinedTriggerGroup.TriggerGroupMode Mode
        {
            // The mode is stored as an int. A missing parameter reads as 0 and is cast to
            // TriggerGroupMode.
            get { return (Script.DefinedTriggerGroup.TriggerGroupMode)Convert.ToInt32(MalNode.ReadParameterValue("mode", 0)); }
            set { MalNode.WriteParameterValue("mode", (int)value); }
        }

        /// <summary>
        /// defines whether the mode can be changed (only in scripted groups), Only relevant when member of any other TriggerGroup
        /// </summary>
        public bool FixedMode
        {
            // The cast needs the stored value to be a boolean. A missing parameter reads as false.
            get { return (bool)MalNode.ReadParameterValue("fixedMode", false); }
            set { MalNode.WriteParameterValue("fixedMode", value); }
        }

        /// <summary>
        /// if this is no UserTriggerGroup, the state should be defined in a script, so get the name of the defining script
        /// </summary>
        public string DefinedScript
        {
            get { return MalNode.ReadParameterValue("definedScript", string.Empty).ToString(); }
        }

        #region private methods

        /// <summary>
        /// Base initialization runs before the custom links are added for the new group.
        /// </summary>
        public override void InitAfterUserCreate()
        {
            base.InitAfterUserCreate();
            AddCustomLinks();
        }

        public bool PatchingDone { get; private set; }
        /// <summary>
        /// The version arguments are not used, so the links are synced on every load. PatchingDone
        /// becomes true only after SyncCustomLinks returns without throwing.
        /// </summary>
        public void PatchAfterLoad(int major, int minor, int revision)
        {
            // change MAL-Backlinks (deprecated since 18.10) to CustomLinks
            // triggergroup-name: stored in triggerlist of every trigger in this group
            SyncCustomLinks();
            PatchingDone = true;           
        }
        /// <summary>
        /// Get name of link-type
        /// </summary>
        /// <param name="linkTargetNode">target node in link</param>
        /// <returns>name of link-type</returns>
        public string GetLinkTypeName(IMalNode linkTargetNode)
        {
            return TriggerLinkContainerImpl.GetLinkTypeName(linkTargetNode);
        }

        /// <summary>
        /// Get link target nodes
        /// </summary>
        /// <returns>containers target node(s)</returns>
        public System.Collections.Generic.List<IMalNode> GetLinkTargetNodes()
        {
            return TriggerLinkContainerImpl.GetLinkTargetNodes(this);
        }

        /// <summary>
        /// Initialize custom provided data in target node AFTER auto MAL-linking.
        /// </summary>
        /// <param name="linkTargetNode">target node in link</param>
        /// <param name="linkNode">link node</param>
        public void InitCustomLinkData(IMalNode linkTargetNode, IMalNode linkNode)
        {
            // This is called after automatic MAL linking, so it can add to data the linking
            // already created.
            TriggerLinkContainerImpl.InitCustomLinkData(MalNode, linkTargetNode, linkNode);
        }

        /// <summary>
        /// Get index of link in link container, may differ from index in the link data structure
        /// </summary>
        /// <param name="linkTargetNode">target node in link</param>
        /// <param name="linkNode">link node</param>
        /// <returns>index of link</returns>
        public int GetCustomLinkIndex(IMalNode linkTargetNode, IMalNode linkNode)
        {
            return TriggerLinkContainerImpl.GetCustomLinkIndex(linkTargetNode, linkNode);
        }

        /// <summary>
        /// Get link target node type from link node
        /// </summary>
        /// <param name="linkNode">link node</param>
        /// <returns>link target node type</returns>
        public string GetCustomLinkTargetTypeNameParameter(IMalNode linkNode)
        {
            return TriggerLinkContainerImpl.GetCustomLinkTargetTypeNameParameter(linkNode);
        }

        /// <summary>
        /// Checks if linked nodes are present and adds warning if not
        /// </summary>
        /// <returns>State of Script</returns>
        public ConfigurationState CheckStateOfCustomLinks()
        {
            return TriggerLinkContainerImpl.CheckStateOfCustomLinks(this, MalNode);
        }

        /// <summary>
        /// if this is a script defined TriggerGroup export it as Trigger, mostly to get a wider usage in other namespaces
        /// </summary>
        /// <param name="iw">the writer to use for the action</param>
        public void ExportTriggerAsTrigger(DatalogConfigurationWriter iw)
        {
            // A group that cannot be exported writes nothing, not even its tags.
            if (!CanExport()) return;
            MalNode.SetCurrentOperation(Resources.CurrentOperationExportingTrigger);

            // The open and close tags must stay paired around the parameters.
            iw.WriteOpenTag("triggergroup");
            iw.WriteParameter("name", MalNode.Name, DatalogParameterType.String);
            // The mode is written as its enum member name in lower case and without quotes.
            iw.WriteParameter("mode", Mode.ToString().ToLower(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("logmessage_on_trigger", MalNode, DatalogParameterType.Bool);
            iw.WriteCloseTag("triggergroup");
        }

        #endregion

        
    }
}
