/*
 * Extends the start/stop trigger configuration with a master mode, in which this method refers to
 * another method node of the same dataset named in a master parameter. The master reference also
 * serves as a single custom link. LinkName aliases Master, the link target's guid is kept in its
 * own parameter, and choosing a master in the dialog creates a link from that master to this node.
 * Candidates come from the IMethod nodes of the enclosing Dataset or DatasetRingbuffer, excluding
 * this node. When a master node is renamed, the static MasterNodeNameChanged walks the dataset and
 * rewrites every matching master reference.
 */
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class TriggerConfigWithStartStopMaster : TriggerConfigWithStartStop, ISingleCustomLink
    {
        #region fields

        /// <summary>
        /// Lokaler Parametername für den Master
        /// </summary>
        private readonly string _paramMaster;

        #endregion

        #region constructor

        protected TriggerConfigWithStartStopMaster(string paramTriggerMode = "triggerMode",
            string paramStartTrigger = "start",
            string paramStopTrigger = "stop",
            string paramPreTime = "pretime",
            string paramPostTime = "posttime",
            string paramMaster = "master",
            TriggerSelectionOptions selectionOptions = TriggerSelectionOptions.Selectable)
            : base(paramTriggerMode, paramStartTrigger, paramStopTrigger, paramPreTime, paramPostTime, selectionOptions)
        {
            _paramMaster = paramMaster;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Runs the base checks first. In Master mode the base switch verifies no triggers, so only
        /// the master checks here can raise warnings. Example: Master is "A" but no candidate is
        /// named "A", which gives empty false, missing true, master null, and inactive false
        /// because missing is true.
        /// </summary>
        public override ConfigurationState CheckTriggerConfiguration()
        {
            var result = base.CheckTriggerConfiguration();
            var masterEmpty = false;
            var masterMissing = false;
            var masterInactive = false;
            if (Mode == TriggerConfigMode.Master)
            {
                // GetSelectableMasters returns null when there is no dataset ancestor. The empty
                // list then makes any non-empty Master count as missing.
                var masters = GetSelectableMasters(MalNode) ?? new System.Collections.Generic.List<IMalNode>();

                masterEmpty = string.IsNullOrEmpty(Master);
                masterMissing = !masterEmpty && !masters.Any(x => x.Name.Equals(Master));
                // Only an active candidate with the exact name counts. A name match that is not
                // active makes masterInactive true.
                var master = masters.Find(x => x.Active && x.Name.Equals(Master));
                masterInactive = !masterEmpty && !masterMissing && master == null;
                if (master != null)
                {
                    // A found master also counts as inactive when it sits under an inactive
                    // file-format node, or when it is itself a file-format node with no active
                    // IMethod child.
                    if (master.ParentExtension is DatasetFileFormatBase)
                    {
                        masterInactive |= !master.ParentMalNode.Active;
                    }
                    if (master.Extension is DatasetFileFormatBase)
                    {
                        masterInactive |= !master.ChildMalNodeList.Any(x => x.Extension is IMethod && x.Active);
                    }
                }
            }
            // All three statuses are updated on every call, with false outside Master mode.
            return result | ManageWarningStatus(UniqueStatusId.WarningMasterMethodEmpty, Configuration.Properties.Resources.WarningMasterEmpty, masterEmpty)
                          | ManageWarningStatus(UniqueStatusId.WarningMasterMethodMissing, string.Format(Configuration.Properties.Resources.WarningMasterMissing, Master), masterMissing)
                          | ManageWarningStatus(UniqueStatusId.WarningMasterInactive, string.Format(Configuration.Properties.Resources.WarningMasterInactive, Master), masterInactive);
        }

        public override System.Collections.Generic.List<string> ReferencedTriggerNames()
        {
            // Appends a non-empty master name after the start and stop names, whatever the mode.
            var result = base.ReferencedTriggerNames();
            var masterName = Master;
            if (!string.IsNullOrEmpty(masterName))
            {
                result.Add(masterName);
            }
            return result;
        }

        #endregion

        #region config by reference / custom influence

        public IMalNode LinkTargetNode { get; set; }

        public string LinkTargetGuid
        {
            // Kept under a fixed parameter name, independent of the names given to the
            // constructor.
            get => MalNode.ReadParameterValue("MasterLinkTargetGuid", string.Empty).ToString();
            set => MalNode.SetParameter("MasterLinkTargetGuid", value);
        }

        public string LinkName
        {
            get => Master;
            set => Master = value;
        }

        /// <summary>
        /// Collects the link-source IMethod nodes of the target's Dataset ancestor, or else its
        /// DatasetRingbuffer ancestor, skipping this node. It returns their method nodes.
        /// </summary>
        public System.Collections.Generic.List<IMalNode> GetSourceNodesForTarget(IMalNode target)
        {
            return Datasets.GetAllIMethodNodesOfDataset(target.GetAncestorOfType("Dataset") ??
                                                        target.GetAncestorOfType("DatasetRingbuffer"))
                .Where(x => x != MalNode && x.Extension is ISingleCustomLinkSource)
                .Select(x => ((IMethod)x.Extension).MethodMalNode)
                .ToList();
        }

        public string Master
        {
            get => _paramMaster == null ? null : MalNode.ReadParameterValue(_paramMaster, string.Empty).ToString();
            set
            {
                if (_paramMaster == null) { return; }
                MalNode.SetParameter(_paramMaster, value);
            }
        }


        public static void MasterNodeNameChanged(IMalNode masterNode)
        {
            // Ignores renames of nodes that are not the method's own MalNode, of file-format
            // nodes, and of anything that is not a LoggerObject. This matters because PreviousName
            // is read from the LoggerObject.
            if (masterNode.Extension is IMethod method && method.MethodMalNode != method.MalNode)
            {
                return;
            }
            if (masterNode.Extension is DatasetFileFormatBase)
            {
                return;
            }
            if (!(masterNode.Extension is LoggerObject loggerObject))
            {
                return;
            }
            var dataset = masterNode.GetAncestorOfType("Dataset") ?? masterNode.GetAncestorOfType("DatasetRingbuffer");
            if (dataset == null)
            {
                return;
            }
            // Searches two levels below the dataset, meaning the children of each dataset child.
            // The list is materialised before the updates run.
            var allIMethods = dataset.ChildMalNodeList.SelectMany(fileNode => fileNode.ChildMalNodeList);
            var channelsToUpdate = allIMethods.Where(fileChildNode => fileChildNode.Extension is TriggerConfigWithStartStopMaster).ToList();
            foreach (var i in channelsToUpdate)
            {
                ((TriggerConfigWithStartStopMaster)i.Extension).UpdateMasterName(loggerObject.PreviousName, masterNode.Name);
            }
        }

        public void UpdateMasterName(string previousName, string newName)
        {
            // The match is ordinal, so only a reference that exactly equals the old name is
            // rewritten.
            if (string.CompareOrdinal(Master, previousName) == 0)
            {
                Master = newName;
            }
        }

        /// <summary>
        /// Update node connections / custom links after selecting a new master
        /// </summary>
        /// <param name="newMaster">new master node</param>
        protected virtual void UpdateMasterNodeConnection(IMalNode newMaster)
        {
            // A null master creates no link, and existing links are not touched here.
            if (newMaster != null)
            {
                CustomLinkSingle.CreateLink(newMaster, MalNode);
            }
        }

        /// <summary>
        /// Ausgabe der Konfiguration in Datalog
        /// </summary>
        /// <param name="iw">ConfigurationWriter</param>
        /// <returns>liefere einen evtl. Kommentar zur PID Konfiguration</returns>
        public override string DoExportTriggerConfig(DatalogConfigurationWriter iw)
        {
            base.DoExportTriggerConfig(iw);

            // The master key is written only in Master mode, after whatever the base wrote for
            // that mode.
            if (Mode == TriggerConfigMode.Master)
            {
                iw.WriteParameter(_paramMaster, Master, DatalogParameterType.String);
            }

            return string.Empty;
        }

        public static System.Collections.Generic.List<IMalNode> GetSelectableMasters(IMalNode malNode)
        {
            var dataset = malNode.GetAncestorOfType("Dataset") ?? malNode.GetAncestorOfType("DatasetRingbuffer");
            if (dataset == null)
            {
                    return null;
            }
            // Both the listed nodes and malNode are cast to IMethod. The caller's own method node
            // is excluded, so a node cannot be offered as its own master.
            return Datasets.GetAllIMethodNodesOfDataset(dataset)
                .Select(x => ((IMethod)x.Extension).MethodMalNode)
                .Where(x => x != ((IMethod)malNode.Extension).MethodMalNode)
                .ToList();
        }
        #endregion

        #region selection dialog
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void ShowMasterSelection(IMalNode[] nodes)
        {
            // Candidates are taken from the first selected node only. The dialog's result is then
            // passed on to be linked to this node.
            UpdateMasterNodeConnection(ShowSelectionDialog(nodes, _paramMaster, GetSelectableMasters(nodes[0]),
                Configuration.Properties.Resources.DialogTitle_Master));
        }
        #endregion

    }
}
