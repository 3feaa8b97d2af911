namespace EldeLio
{
    using CALVETIX.IPEmotion.Acquisition.MalApi;
    using CALVETIX.IPEmotion.Acquisition.MalApiEx;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Class for DatasetMethodBase handling.
    /// </summary>
    public class DatasetMethodBase : TriggerConfigWithStartStop, ISingleCustomLinkSource
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DatasetMethodBase"/> class.
        /// </summary>
        /// <param name="paramTriggerMode">Name of trigger mode parameter.</param>
        /// <param name="paramStartTrigger">Name of start trigger parameter.</param>
        /// <param name="paramStopTrigger">Name of stop trigger parameter.</param>
        /// <param name="paramPreTime">Name of pre trigger time parameter.</param>
        /// <param name="paramPostTime">Name of post trigger time parameter.</param>
        /// <param name="selectionOptions">Options for triggers that can be selected.</param>
        protected DatasetMethodBase(string paramTriggerMode = "triggerMode", string paramStartTrigger = "start", string paramStopTrigger = "stop", string paramPreTime = "pretime", string paramPostTime = "posttime", TriggerSelectionOptions selectionOptions = TriggerSelectionOptions.Selectable) : base(paramTriggerMode, paramStartTrigger, paramStopTrigger, paramPreTime, paramPostTime, selectionOptions)
        {
        }

        /// <summary>
        /// Gets a list of possible target nodes for the given source node.
        /// Normal Methods are now just linked to a trigger when it's not the node itself and the node implements ISingleCustomLink at all.
        /// </summary>
        /// <param name="node">Source node.</param>
        /// <returns>List of possible target nodes.</returns>
        public List<IMalNode> GetPossibleTargetNodesForSource(IMalNode node)
        {
            // A Dataset ancestor takes precedence over a DatasetRingbuffer ancestor. The node
            // itself is excluded, as is any method whose extension does not implement
            // ISingleCustomLink.
            return Datasets.GetAllIMethodNodesOfDataset(node.GetAncestorOfType("Dataset") ?? node.GetAncestorOfType("DatasetRingbuffer"))
                .Where(x => x != MalNode && x.Extension is ISingleCustomLink).ToList();
        }
    }

    /// <summary>
    /// Class for DatasetMethodMasterBase handling.
    /// </summary>
    public class DatasetMethodMasterBase : TriggerConfigWithStartStopMaster, ISingleCustomLinkSource
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DatasetMethodMasterBase"/> class.
        /// </summary>
        public DatasetMethodMasterBase() : base("triggerMode", "start", "stop", "pretime", "posttime", "master", TriggerSelectionOptions.Selectable)
        {
        }

        /// <summary>
        /// Gets a list of possible target nodes for the given source node.
        /// All DatasetMethods are now just linked to a trigger when it's not the node itself and the node implements ISingleCustomLink at all.
        /// </summary>
        /// <param name="node">Source node.</param>
        /// <returns>List of possible target nodes.</returns>
        public List<IMalNode> GetPossibleTargetNodesForSource(IMalNode node)
        {
            // This uses the same lookup as DatasetMethodBase. A Dataset ancestor comes first, then
            // DatasetRingbuffer, and this node and methods without ISingleCustomLink are excluded.
            return Datasets.GetAllIMethodNodesOfDataset(node.GetAncestorOfType("Dataset") ?? node.GetAncestorOfType("DatasetRingbuffer"))
                .Where(x => x != MalNode && x.Extension is ISingleCustomLink).ToList();
        }

        /// <summary>
        /// Update link value when Master is switched.
        /// </summary>
        /// <param name="newName">Contains new name of master node.</param>
        public void NotificationMasterNameChanged(string newName)
        {
            // After a master switch, the existing source is linked to this node again. When no
            // source is found, no link is created.
            IMalNode sourceNode = CustomLinkSingle.FindSourceLink(GetSourceNodesForTarget(this.MalNode), this.MalNode);

            if (sourceNode != null)
            {
                CustomLinkSingle.CreateLink(sourceNode, this.MalNode);
            }
        }
    }
}
