/*
 * Wraps a monitoring channel node: its stored parameters are exposed as typed properties, a child
 * trigger node is kept named and activated in step with the channel, the setup is checked and the
 * actions block of the export is written. The trigger child is searched for, or created, on every
 * TriggerNode access, so initialization, renaming and activation all act on that same child.
 * CheckConfiguration ORs the individual check results together. Subclasses call ExportActions from
 * their own export, as MonitoringLimitChannel does before closing its element.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class MonitoringChannel : LoggerObject, IMonitoringChannel, ISupportSubConfig
    {
        public override void InitAfterUserCreate()
        {
            // The name is adjusted before base initialization and before InitTriggerNode copies
            // it, so the trigger child receives the final name.
            ModifyName(NodeSearchMode.Triggers);
            base.InitAfterUserCreate();
			// Runs last so the trigger child is created, or found, only after the channel itself
			// is fully initialized.
			InitTriggerNode();
        }

        public override void CleanupBeforeUserDelete()
        {
            base.CleanupBeforeUserDelete();
            CleanupBeforeUserDeleteForChildren();
        }
        
        public void SignalOnReferenceChanged(ReferenceChangedEventArgs e)
        {
            // A null event means nothing to update, so none of the six references are touched.
            if (e == null)
            {
                return;
            }

            // The monitored signal and the five dynamic parameter slots all hold signal names, so
            // each one follows a renamed or changed reference.
            UpdateParameterWithSignalName("signal", e);
            UpdateParameterWithSignalName("parameterValueDynamic1", e);
            UpdateParameterWithSignalName("parameterValueDynamic2", e);
            UpdateParameterWithSignalName("parameterValueDynamic3", e);
            UpdateParameterWithSignalName("parameterValueDynamic4", e);
            UpdateParameterWithSignalName("parameterValueDynamic5", e);
        }
        
        public override void BuildCrossReference(IMalNode sourceNode, IMalChannelCrossReference channelCrossReference)
        {
            // Adds a cross-reference only when the source node is the signal stored in "signal";
            // the base implementation runs in either case.
            if (sourceNode.Name == MalNode.GetParameter("signal").ToString())
            {
                channelCrossReference.AddCrossReference(MalNode, EldeLio.Configuration.Properties.Resources.Monitoring, MalNode.Comment, EldeLio.Configuration.Properties.Resources.Monitoring);
            }
            base.BuildCrossReference(sourceNode, channelCrossReference);
        }

        public IMalNode TriggerNode
        {
            get
            {
                // This getter has a side effect: when no child of type MonitoringTrigger exists,
                // it adds one, so repeated reads find that same child rather than creating
                // another.
                return MalNode.ChildMalNodeList.Find(x => x.TypeName == "MonitoringTrigger") ??
                       MalNode.AddComponent("MonitoringTrigger");
            }
        }

        protected virtual void InitTriggerNode()
        {
            // The trigger takes the channel's name and starts inactive; only
            // ManageTriggerActiveProperty switches it on later.
            TriggerNode.Name = MalNode.Name;
			TriggerNode.Active = false;
        }

        /// <summary>
        /// CheckConfiguration runs CheckSignalReference only when this returns true, so a subclass
        /// can opt out of the signal check.
        /// </summary>
        protected virtual bool NeedsSignalName()
        {
            return true;
        }

        public string Signal
        {
            get
            {
                // Returns an empty string when the parameter read yields the passed default.
                return MalNode.ReadParameterValue("signal", string.Empty).ToString();
            }
        }

        public bool ActionDisplay
        {
            // Unlike ActionTrigger, this property reads the parameter directly with GetParameter,
            // without a default value.
            get { return (bool)MalNode.GetParameter("actionDisplay"); }
            set
            {
                MalNode.SetParameter("actionDisplay", value);
            }
        }

        public bool ActionLogfile
        {
            get { return (bool)MalNode.GetParameter("actionLogfile"); }
            set
            {
                MalNode.SetParameter("actionLogfile", value);
            }
        }

        public bool ActionEventlist
        {
            get { return (bool)MalNode.GetParameter("actionEventlist"); }
        }

        public bool ActionTrigger
        {
            // Reads with false as the default, so a node without an "actionTrigger" parameter
            // behaves as if the trigger action were off.
            get { return (bool) MalNode.ReadParameterValue("actionTrigger", false); }
        }

        public byte HidPriority
        {
            get { return (byte)MalNode.GetParameter("priority"); }
            set { MalNode.SetParameter("priority", value); }
        }

        public string HidClass
        {
            get { return MalNode.GetParameter("class").ToString(); }
            set { MalNode.SetParameter("class", value); }
        }

        /// <summary>
        /// Parameter slots are addressed by appending the index to the name, so index 3 reads
        /// "parameterMode3"; the stored byte is mapped to the enum, where 0 is none.
        /// </summary>
        public Monitoring.ParameterMode ParameterMode(int index)
        {
            string name = "parameterMode" + index;
            return (Monitoring.ParameterMode)(byte)MalNode.ReadParameterValue(name, (byte)0);
        }

        public string ParameterName(int index)
        {
            string name = "parameterName" + index;
            return MalNode.ReadParameterValue(name, string.Empty).ToString();
        }

        public string ParameterValueStatic(int index)
        {
            string name = "parameterValueStatic" + index;
            return MalNode.ReadParameterValue(name, string.Empty).ToString();
        }

        public string ParameterValueDynamic(int index)
        {
            string name = "parameterValueDynamic" + index;
            return MalNode.ReadParameterValue(name, string.Empty).ToString();
        }
        
        public virtual void NotificationPropertyActive(bool newValue)
        {
            // Applies the new active state first, then recomputes the trigger state, because the
            // trigger depends on both the channel's active state and ActionTrigger.
            ChangeNotificationActive(newValue);
            ManageTriggerActiveProperty(ActionTrigger);
        }

        public List<IMalChannel> GetSelectableSignals(IMalNode[] nodes)
        {
            // Offers only active channels with a SignalNamespace extension, leaving out audio and
            // video input signals.
            return MalNode.MalSystem.GetActiveChannelList()
                .Where(x => x.Extension is SignalNamespace && !(x.Extension is AudioInSignal) && !(x.Extension is VideoInSignal)).ToList();
        }

        [ExcludeFromCodeCoverage]
        private void ShowSelectSignal(IMalNode[] nodes, string parameter)
        {
            ShowSelectionDialog(nodes, parameter, GetSelectableSignals(nodes), EldeLio.Configuration.Properties.Resources.DialogTitle_Signal);
        }

        [ExcludeFromCodeCoverage]
        public void ShowSelectSignal(IMalNode[] nodes)
        {
            ShowSelectSignal(nodes, "signal");
        }

        private void ManageTriggerActiveProperty(bool actionTrigger)
        {
            if (TriggerNode == null)
            {
                return;
            }
            // The trigger is active only when both the trigger action is on and the channel node
            // is active; any other combination switches it off.
            if (!actionTrigger || !MalNode.Active)
            {
                TriggerNode.Active = false;
                return;
            }
            TriggerNode.Active = true;
        }

        public override string ValidationPropertyName(string newValue)
        {
            // Rejects the name when another entry in the trigger list already uses it, ignoring
            // this node and its own trigger. On acceptance it renames the trigger so that both
            // nodes keep the same name, and the empty return value signals that the name is valid.
            base.ValidationPropertyName(newValue);

            if ((GetTriggerList()).Any(x => x != MalNode && x != TriggerNode && x.Name == newValue))
            {
                return EldeLio.Configuration.Properties.Resources.ErrorNotAllowedEqualNames;
            }
            if (TriggerNode != null)
            {
                TriggerNode.Name = newValue;
            }
            return string.Empty;
        }

        public virtual void NotificationParameterActionTrigger(bool newValue)
        {
            // Uses the incoming value instead of re-reading ActionTrigger.
            ManageTriggerActiveProperty(newValue);
        }
        
        [ExcludeFromCodeCoverage]
        public void ShowDynamicValueSelection1(IMalNode[] nodes)
        {
            ShowSelectSignal(nodes, "parameterValueDynamic1");
        }
        
        [ExcludeFromCodeCoverage]
        public void ShowDynamicValueSelection2(IMalNode[] nodes)
        {
            ShowSelectSignal(nodes, "parameterValueDynamic2");
        }
        
        [ExcludeFromCodeCoverage]
        public void ShowDynamicValueSelection3(IMalNode[] nodes)
        {
            ShowSelectSignal(nodes, "parameterValueDynamic3");
        }
        
        [ExcludeFromCodeCoverage]
        public void ShowDynamicValueSelection4(IMalNode[] nodes)
        {
            ShowSelectSignal(nodes, "parameterValueDynamic4");
        }
        
        [ExcludeFromCodeCoverage]
        public void ShowDynamicValueSelection5(IMalNode[] nodes)
        {
            ShowSelectSignal(nodes, "parameterValueDynamic5");
        }

        public ConfigurationState CheckNameUnique()
        {
            // A single entry with this name passes, while two or more entries raise the
            // duplicate-name error.
            var val = GetTriggerList().Count(x => x.Name == MalNode.Name) > 1;
            // Both the warning state and its text are decided by the flag passed to
            // ManageWarningStatus; ORing with Ok keeps the result a valid state.
            return ConfigurationState.Ok | ManageWarningStatus(UniqueStatusId.ErrorNotAllowedEqualNames,
                                    EldeLio.Configuration.Properties.Resources.ErrorNotAllowedEqualNames, val);
        }

        public ConfigurationState CheckSignalReference()
        {
            // Warns either when no signal is set or when no active SignalNamespace channel carries
            // that name.
            var val = string.IsNullOrEmpty(Signal) || 
                      MalNode.MalSystem.GetActiveChannelList().Find(x => x.Extension is SignalNamespace && x.Name == Signal) == null;
            return ConfigurationState.Ok | ManageWarningStatus(UniqueStatusId.WarningMissingSignalReference,
                                    EldeLio.Configuration.Properties.Resources.WarningMissingSignalReference, val);
        }
        
        public ConfigurationState CheckNoOutput()
        {
            // Adds information status only, so the returned state stays Ok even when the channel
            // has no output.
            if (!ActionDisplay && !ActionLogfile)
            {
                MalNode.AddStatusInformation(EldeLio.Configuration.Properties.Resources.InformationMonitoringOutputNone);
            }
            return ConfigurationState.Ok;
        }
        
        public ConfigurationState CheckOutputToDisplay()
        {
            // Warns only when display output is on and no DisplayBase child exists under any
            // Displays node of the system.
            var val = ActionDisplay && MalNode.MalSystem.ChildMalNodeList.Where(x => x.Extension is Displays).SelectMany(displays => displays.ChildMalNodeList).Count(x => x.Extension is DisplayBase) == 0;
            return ConfigurationState.Ok | ManageWarningStatus(UniqueStatusId.WarningMonitoringOutputNoDisplay,
                                    EldeLio.Configuration.Properties.Resources.WarningMonitoringOutputNoDisplay, val);
        }
        
        public ConfigurationState CheckParameterName()
        {
            ConfigurationState state = ConfigurationState.Ok;
            var value = false;
            if (ActionDisplay)
            {
                // Slots are filled from 1 upward, so the first slot in none mode ends the scan;
                // for modes static, dynamic, none, static only slots 1 and 2 are checked.
                for (int i = 1; i <= 5; i++)
                {
                    if (ParameterMode(i) == Monitoring.ParameterMode.none)
                    {
                        break;
                    }
                    value = value || string.IsNullOrEmpty(ParameterName(i));
                }
            }
            state = state | ManageWarningStatus(UniqueStatusId.WarningParameterNameEmpty, EldeLio.Configuration.Properties.Resources.WarningParameterNameEmpty, value);
            return state;
        }
        
        public ConfigurationState CheckParameterValueDynamic()
        {
            ConfigurationState state = ConfigurationState.Ok;
            var value = false;
            if (ActionDisplay)
            {
                for (int i = 1; i <= 5; i++)
                {
                    var mode = ParameterMode(i);
                    if (mode == Monitoring.ParameterMode.none)
                    {
                        break;
                    }
                    // Only dynamic slots need a signal reference; static slots carry their own
                    // value.
                    if (mode == Monitoring.ParameterMode.@dynamic)
                    {
                        var paramValue = ParameterValueDynamic(i);
                        // A dynamic slot fails when it is empty or when it names no active
                        // SignalNamespace channel; one failing slot is enough to raise the
                        // warning.
                        value = value || string.IsNullOrEmpty(paramValue) || MalNode.MalSystem.GetActiveChannelList().Find(x => x.Extension is SignalNamespace && x.Name == paramValue) == null;
                    }
                }
            }
            state = state | ManageWarningStatus(UniqueStatusId.WarningMissingDynamicValueReference, EldeLio.Configuration.Properties.Resources.WarningMissingDynamicValueReference, value);
            return state;
        }
        
        public override ConfigurationState CheckConfiguration()
        {
            ConfigurationState state = ConfigurationState.Ok;
            state |= CheckNameUnique();
            if (NeedsSignalName())
            {
                // Each check reports its own status on the node, and ORing keeps every flag any
                // check raised.
                state = state | CheckSignalReference();
            }
            state = state | CheckNoOutput();
            state = state | CheckOutputToDisplay();
            state = state | CheckParameterName();
            state = state | CheckParameterValueDynamic();
            return state;
        }

        public void ExportActions(DatalogConfigurationWriter iw)
        {
            // The actions element is always written, even when empty; its children appear in the
            // fixed order display, logfile, trigger, event list.
            iw.WriteOpenTag("actions");
            if (ActionDisplay)
            {
                iw.WriteOpenTag("hid_limitwarning");
                iw.WriteParameter("priority", MalNode, DatalogParameterType.Integer);
                iw.WriteParameter("class", MalNode, DatalogParameterType.StringWithoutInvComma);
                iw.WriteParameter("suppressstartupwarning", MalNode, DatalogParameterType.Bool);
                for (int i = 1; i <= 5; i++)
                {
                    if (ParameterMode(i) == Monitoring.ParameterMode.none)
                    {
                        break;
                    }
                    // A slot is exported only when it has a name. Static slots write "value" and
                    // dynamic slots write "dynamic_value", and the loop stops at the first none
                    // slot, just as the checks do.
                    if (ParameterMode(i) == Monitoring.ParameterMode.@static || ParameterMode(i) == Monitoring.ParameterMode.@dynamic)
                    {
                        if (!string.IsNullOrEmpty(ParameterName(i)))
                        {
                            iw.WriteOpenTag("parameter");
                            iw.WriteParameter("name", ParameterName(i), DatalogParameterType.String);
                            if (ParameterMode(i) == Monitoring.ParameterMode.@static)
                            {
                                iw.WriteParameter("value", ParameterValueStatic(i), DatalogParameterType.String);
                            }
                            if (ParameterMode(i) == Monitoring.ParameterMode.@dynamic)
                            {
                                iw.WriteParameter("dynamic_value", ParameterValueDynamic(i), DatalogParameterType.String);
                            }
                            iw.WriteCloseTag("parameter");
                        }
                    }
                }
                iw.WriteCloseTag("hid_limitwarning");
            }

            if (ActionLogfile)
            {
                iw.WriteOpenTag("log_limitwarning");
                iw.WriteCloseTag("log_limitwarning");
            }

            // The trigger child writes its own export block inside actions.
            if (ActionTrigger)
            {
                ((MonitoringTrigger)TriggerNode.Extension).DoExport(iw);
            }

            if (ActionEventlist)
            {
                iw.WriteOpenTag("eventlist");
                iw.WriteCloseTag("eventlist");
            }
            iw.WriteCloseTag("actions");
        }
    }
}
