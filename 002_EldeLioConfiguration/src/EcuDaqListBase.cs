using System.Diagnostics.CodeAnalysis;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;
namespace EldeLio
{
    /// <summary>
    /// EcuDaqListBase class
    /// </summary>
    public class EcuDaqListBase : TriggerConfigWithStartStop, ITriggerConfiguration
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the EcuDaqListBase class
        /// </summary>
        protected EcuDaqListBase()
            : base("triggerMode", "start", "stop", null, "posttime", TriggerSelectionOptions.Selectable)
        {
        }
        #endregion

        #region Methods

        /// <summary>
        /// Checks triger config
        /// </summary>
        /// <returns>OK or triger config</returns>
        public override ConfigurationState CheckTriggerConfiguration()
        {
            // The argument is false for polling lists and true otherwise.
            return ConfigurationState.Ok | this.CheckTriggerConfiguration(!this.IsPollingList);
        }

        /// <summary>
        /// Called when the references has been changed.
        /// </summary>
        /// <param name="referenceChangedEventArgs">the event information</param>
        public override void TriggerOnReferenceChanged(ReferenceChangedEventArgs referenceChangedEventArgs)
        {
            // Polling lists ignore reference changes. Load linking, name-change handling and
            // export also return early for them.
            if (this.IsPollingList)
            {
                return;
            }

            base.TriggerOnReferenceChanged(referenceChangedEventArgs);
        }

        /// <summary>
        /// Initialization handler after node is loaded
        /// </summary>
        public override void InitAfterLoad()
        {
            if (this.IsPollingList)
            {
                return;
            }

            IMalNode ecuSignalStatusGroupNode = GetStatusNode();

            if (ecuSignalStatusGroupNode == null)
            {
                return;
            }

            // After load, status signals carry only the list name in "LinkedDaqList". This
            // restores LinkedDaqListNode on every status signal whose stored name equals this
            // list's name.
            foreach (var childExtension in ecuSignalStatusGroupNode.ChildExtensionList.Where(x => x is EcuSignalStatusDaqList && this.MalNode.Name == (string)x.MalNode.ReadParameterValue("LinkedDaqList", string.Empty)))
            {
                ((EcuSignalStatusDaqList)childExtension).LinkedDaqListNode = this.MalNode;
            }
        }

        /// <summary>
        /// Cleanup handler before method deleted by user, but is not
        /// yet part of tree
        /// </summary>
        public override void CleanupBeforeUserDelete()
        {
            this.CleanupBeforeUserDeleteForChildren();
        }

        /// <summary>
        /// Refreshes configuration/property display after parameter change
        /// </summary>
        /// <param name="newValue">New parameter value</param>
        public void OnChangeNotificationName(string newValue)
        {
            if (this.IsPollingList)
            {
                return;
            }

            // Each status signal type is created when missing, or relinked to this list under its
            // current name.
            this.CreateUpdateDaqListStatusSignal("SignalEngineStatusDaqListConfigured");
            this.CreateUpdateDaqListStatusSignal("SignalEngineStatusDaqListStarted");
            // Notifications and formula expressions receive both the old and the new reference and
            // name of this list.
            var refargs = new ReferenceChangedEventArgs(this.MalNode.Reference, this.PreviousReference, newValue, this.PreviousName);
            NotificationBase.OperandReferenceChanged(this.MalNode.MalSystem, refargs);
            FormulaScriptExpression.OperandReferenceChanged(this.MalNode.MalSystem, refargs);
        }

        /// <summary>
        /// Checks configuration
        /// </summary>
        /// <returns>Ok or Warning</returns>
        public override ConfigurationState CheckConfiguration()
        {
            ConfigurationState myState = ConfigurationState.Ok;
            // A list without children skips the trigger check and reports Ok.
            if (this.MalNode.ChildMalNodeList.Count > 0)
            {
                myState |= this.CheckTriggerConfiguration();
            }

            return myState;
        }

        /// <summary>
        /// Check whether object can be exported
        /// </summary>
        /// <returns>True is export is possible without further adjustments by the user, else false</returns>
        public override bool CanExport()
        {
            if (this.IsPollingList)
            {
                return false;
            }

            // Export needs a non-polling list, an active parent and grandparent, and at least one
            // child; only then are the base conditions checked.
            if (!this.MalNode.ParentMalNode.Active)
            {
                return false;
            }

            if (!this.MalNode.ParentMalNode.ParentMalNode.Active)
            {
                return false;
            }

            if (this.MalNode.ChildMalNodeList.Count <= 0)
            {
                return false;
            }

            return base.CanExport();
        }

        /// <summary>
        /// checks the daq list
        /// </summary>
        /// <returns>the ecu Signal Status Group Node</returns>
        private IMalNode GetStatusNode()
        {
            var ecuSignalStatusGroupNodes = this.MalNode.ParentMalNode.GetChildListOfType("SignalEngineStatusGroup", false);

            // Null unless exactly one status group exists under the parent. Both zero groups and
            // several groups disable status signal handling.
            if (ecuSignalStatusGroupNodes != null && ecuSignalStatusGroupNodes.Count == 1)
            {
                return ecuSignalStatusGroupNodes[0];
            }

            return null;
        }

        /// <summary>
        /// create status signals
        /// </summary>
        /// <param name="typeName">Type name of signal to create</param>
        private void CreateUpdateDaqListStatusSignal(string typeName)
        {
            IMalNode ecuSignalStatusGroupNode = GetStatusNode();

            if (ecuSignalStatusGroupNode == null)
            {
                return;
            }

            // A signal matches either by node reference or by stored name, so it is still found
            // when only one of the two links is set.
            var statusSignalNodes = ecuSignalStatusGroupNode.GetChildListOfType(typeName, false).Where(x => ((EcuSignalStatusDaqList)x.Extension).LinkedDaqListNode == this.MalNode || x.GetParameter("LinkedDaqList").ToString() == this.MalNode.Name).ToList();

            switch (statusSignalNodes.Count)
            {
                // No match: a new status signal is added and named "<grandparent of this list>
                // <list name> <status type>". For example, a grandparent "Ecu1" and a list
                // "Daq10ms" give "Ecu1 Daq10ms " followed by the status type.
                // ProgrammaticNodeNameChange is set only for the duration of the rename.
                case 0:
                    IMalNode statusSignalNode = ecuSignalStatusGroupNode.AddComponent(typeName);
                    if (statusSignalNode != null)
                    {
                        ((Signal)statusSignalNode.Extension).ProgrammaticNodeNameChange = true;
                        statusSignalNode.Name = string.Format("{0} {1} {2}", statusSignalNode.ParentMalNode.ParentMalNode.ParentMalNode.Name, this.MalNode.Name, ((EcuSignalStatus)statusSignalNode.Extension).StatusType);
                        ((Signal)statusSignalNode.Extension).ProgrammaticNodeNameChange = false;
                        statusSignalNode.WriteParameterValue("LinkedDaqList", this.MalNode.Name);
                        ((EcuSignalStatusDaqList)statusSignalNode.Extension).LinkedDaqListNode = this.MalNode;
                    }

                    break;
                // One match: the signal is relinked and its stored list name is rewritten. With
                // more than one match, nothing is changed.
                case 1:
                    statusSignalNodes[0].WriteParameterValue("LinkedDaqList", this.MalNode.Name);
                    ((EcuSignalStatusDaqList)statusSignalNodes[0].Extension).LinkedDaqListNode = this.MalNode;
                    break;
            }
        }
        #endregion

        #region properties

        /// <summary>
        /// Gets a value indicating whether is polling list
        /// </summary>
        public bool IsPollingList
        {
            get
            {
                // The node must implement IMalDaqList, or the cast throws.
                return ((IMalDaqList)this.MalNode).DaqType == DaqType.Polling;
            }
        }
        #endregion
    }
}
