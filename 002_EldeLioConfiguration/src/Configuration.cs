/*
 * Defines configuration objects for a data logger's triggers, trigger-group links and bus
 * connectors, each reading and writing its settings as named parameters on its MalNode.
 * TriggerConfigWithSingleTrigger holds one trigger reference and checks it through a cascade of
 * empty, missing, inactive and invalid tests, reporting every outcome through ManageWarningStatus.
 * TriggerConfigDataset extends a start/stop trigger configuration with a completion trigger and a
 * mark trigger, which are checked and exported only when their mode bytes call for them.
 * TriggerGroupLink keeps the group names recorded on linked trigger objects in step when a link is
 * toggled or deleted, and ConnectorBusCore reorders connector nodes by channel number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;


using Newtonsoft.Json;

using CALVETIX.Import.Handler;
using CALVETIX.Import.Interfaces;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Acquisition.MalApi.Extensions;
using CALVETIX.IPEmotion.Acquisition.Model;
using CALVETIX.Shared.Base;
using CALVETIX.Shared.Model;
using CALVETIX.Shared.Types;
using CALVETIX.Shared;
using CALVETIX.Shared.Base.ErrorHandling;

namespace EldeLio
{
    #region configuration//-------------------------------------------------
    /// <summary>
    /// Adds a completion trigger (parameter "span"/"spantrigger") and a keep-or-discard mark
    /// trigger (driven by "savingMode") on top of the start/stop trigger handling of the base
    /// class.
    /// </summary>
    public class TriggerConfigDataset : TriggerConfigWithStartStop
    {
        #region parameter variables//Parameterzugriff-----------------------------------------------

        /// <summary>
        /// MalNode parameter keys; the same strings are also used as the parameter names in the
        /// exported datalog configuration.
        /// </summary>
        private readonly string _paramCompletionMode = "span";
        private readonly string _paramCompletionTrigger = "spantrigger";
        private readonly string _paramSavingMode = "savingMode";
        private readonly string _paramMarkTrigger = "marktrigger";

        #endregion parameter variables//Parameterzugriff-----------------------------------------------

        /// <summary>
        /// Passes the parameter keys for trigger mode, start trigger and stop trigger to the base,
        /// then relabels the stop trigger with the pause-trigger resource text for the warnings it
        /// produces.
        /// </summary>
        protected TriggerConfigDataset()
          : base("triggerMode", "start", "stop")
        {
            StopTriggerDescription = Configuration.Properties.Resources.PauseTrigger;
        }

        public override ConfigurationState CheckTriggerConfiguration()
        {
            // The base result is kept and the completion and mark warnings are OR-ed into it, so a
            // fault in any of the three parts shows in the returned state.
            ConfigurationState triggerState = base.CheckTriggerConfiguration();

            {
                bool isCompletionTriggerWarningEmpty = false;
                bool isCompletionTriggerWarningMissing = false;
                bool isCompletionTriggerWarningInactive = false;
                bool isCompletionTriggerWarningInvalid = false;

                // Without a required completion trigger all four flags stay false; they are still
                // passed to ManageWarningStatus below, which therefore gets the chance to withdraw
                // any earlier warning.
                if (IsCompletionTriggerRequired() == true)
                {
                    isCompletionTriggerWarningEmpty = IsTriggerEmpty(CompletionTrigger);
                    // The tests form a cascade: each is run only if every earlier test failed, so
                    // at most one of the four flags can be true.
                    isCompletionTriggerWarningMissing = (isCompletionTriggerWarningEmpty == false) && IsTriggerMissing(CompletionTrigger);
                    isCompletionTriggerWarningInactive = (isCompletionTriggerWarningEmpty == false) && (isCompletionTriggerWarningMissing == false) && IsTriggerInactive(CompletionTrigger);
                    isCompletionTriggerWarningInvalid = (isCompletionTriggerWarningEmpty == false) && (isCompletionTriggerWarningMissing == false) && (isCompletionTriggerWarningInactive == false) && IsTriggerInvalid(CompletionTrigger);
                }

                // The non-short-circuit | evaluates every ManageWarningStatus call, so all four
                // warning ids are updated each time, not just the first one that is set.
                triggerState |=
                    ManageWarningStatus(UniqueStatusId.WarningCompletionTriggerEmpty, string.Format(Configuration.Properties.Resources.WarningTriggerEmpty, Configuration.Properties.Resources.CompletionTrigger), isCompletionTriggerWarningEmpty) |
                    ManageWarningStatus(UniqueStatusId.WarningCompletionTriggerMissing, string.Format(Configuration.Properties.Resources.WarningTriggerMissing, CompletionTrigger), isCompletionTriggerWarningMissing) |
                    ManageWarningStatus(UniqueStatusId.WarningCompletionTriggerInactive, string.Format(Configuration.Properties.Resources.WarningTriggerInactive, CompletionTrigger), isCompletionTriggerWarningInactive) |
                    ManageWarningStatus(UniqueStatusId.WarningCompletionTriggerInvalid, string.Format(Configuration.Properties.Resources.WarningTriggerInvalid, CompletionTrigger), isCompletionTriggerWarningInvalid);
            }

            {
                bool isMarkTriggerWarningEmpty = false;
                bool isMarkTriggerWarningMissing = false;
                bool isMarkTriggerWarningInactive = false;
                bool isMarkTriggerWarningInvalid = false;

                // The mark trigger is checked only for saving modes 1 and 2 (see
                // IsMarkTriggerRequired), with the same four-step cascade as the completion
                // trigger.
                if (IsMarkTriggerRequired() == true)
                {
                    isMarkTriggerWarningEmpty = IsTriggerEmpty(MarkTrigger);
                    isMarkTriggerWarningMissing = (isMarkTriggerWarningEmpty == false) && IsTriggerMissing(MarkTrigger);
                    isMarkTriggerWarningInactive = (isMarkTriggerWarningEmpty == false) && (isMarkTriggerWarningMissing == false) && IsTriggerInactive(MarkTrigger);
                    isMarkTriggerWarningInvalid = (isMarkTriggerWarningEmpty == false) && (isMarkTriggerWarningMissing == false) && (isMarkTriggerWarningInactive == false) && IsTriggerInvalid(MarkTrigger);
                }

                triggerState |=
                    ManageWarningStatus(UniqueStatusId.WarningMarkTriggerEmpty, string.Format(Configuration.Properties.Resources.WarningTriggerEmpty, Configuration.Properties.Resources.MarkTrigger), isMarkTriggerWarningEmpty) |
                    ManageWarningStatus(UniqueStatusId.WarningMarkTriggerMissing, string.Format(Configuration.Properties.Resources.WarningTriggerMissing, MarkTrigger), isMarkTriggerWarningMissing) |
                    ManageWarningStatus(UniqueStatusId.WarningMarkTriggerInactive, string.Format(Configuration.Properties.Resources.WarningTriggerInactive, MarkTrigger), isMarkTriggerWarningInactive) |
                    ManageWarningStatus(UniqueStatusId.WarningMarkTriggerInvalid, string.Format(Configuration.Properties.Resources.WarningTriggerInvalid, MarkTrigger), isMarkTriggerWarningInvalid);
            }

            return triggerState;
        }

        /// <summary>
        /// Renames the start/stop references in the base, then the completion and mark triggers; an
        /// ordinal, case-sensitive match is needed, and both may be renamed if they name the same
        /// trigger.
        /// </summary>
        public override void TriggerOnReferenceChanged(ReferenceChangedEventArgs referenceChangedEventArgs)
        {
            base.TriggerOnReferenceChanged(referenceChangedEventArgs);

            if (string.CompareOrdinal(CompletionTrigger, referenceChangedEventArgs.OldName) == 0)
            {
                CompletionTrigger = referenceChangedEventArgs.NewName;
            }

            if (string.CompareOrdinal(MarkTrigger, referenceChangedEventArgs.OldName) == 0)
            {
                MarkTrigger = referenceChangedEventArgs.NewName;
            }
        }

        /// <summary>
        /// Unlike the checks and the export, this lists the completion and mark triggers whenever
        /// they are non-empty, even if the current modes don't use them; the same name may appear
        /// more than once in the list.
        /// </summary>
        public override List<string> ReferencedTriggerNames()
        {
            List<string> referencedTriggerNames = base.ReferencedTriggerNames();

            string completionTrigger = CompletionTrigger;
            if (string.IsNullOrEmpty(completionTrigger) == false)
            {
                referencedTriggerNames.Add(completionTrigger);
            }

            string marktrigger = MarkTrigger;
            if (string.IsNullOrEmpty(marktrigger) == false)
            {
                referencedTriggerNames.Add(marktrigger);
            }

            return referencedTriggerNames;
        }

        #region IPE_set-get//-------------------------------------------------------------------------

        /// <summary>
        /// Completion Mode
        /// </summary>
        public byte CompletionMode
        {
            // The stored value is read with a byte default of 0, so a node without this parameter
            // reports completion mode 0.
            get { return (byte)MalNode.ReadParameterValue(_paramCompletionMode, (byte)0); }
            set { MalNode.SetParameter(_paramCompletionMode, value); }
        }

        /// <summary>
        /// Completion Trigger
        /// </summary>
        public string CompletionTrigger
        {
            // Reads an empty string as the default when the parameter is absent, so the getter
            // returns "" rather than null for an unset trigger.
            get { return (_paramCompletionTrigger != null) ? MalNode.ReadParameterValue(_paramCompletionTrigger, string.Empty).ToString() : null; }
            set { if (_paramCompletionTrigger != null) MalNode.SetParameter(_paramCompletionTrigger, value); }
        }

        /// <summary>
        /// Saving Mode
        /// </summary>
        public byte SavingMode
        {
            get { return (byte)MalNode.ReadParameterValue(_paramSavingMode, (byte)0); }
            set { MalNode.SetParameter(_paramSavingMode, value); }
        }

        /// <summary>
        /// Mark Trigger (keep- or discard-)
        /// </summary>
        public string MarkTrigger
        {
            get { return (_paramMarkTrigger != null) ? MalNode.ReadParameterValue(_paramMarkTrigger, string.Empty).ToString() : null; }
            set { if (_paramMarkTrigger != null) MalNode.SetParameter(_paramMarkTrigger, value); }
        }

        #endregion IPE_set-get//-------------------------------------------------------------------------

        /// <summary>
        /// Completion Modes
        /// </summary>
        protected enum CompletionModes
        {
            /// <summary>
            /// Only the member names are used, by GetCompletionModeAsString; the stored byte codes
            /// 0–6 are not these members' numeric values.
            /// </summary>
            run,
            track,
            transfer,
            ever,
        }

        /// <summary>
        /// Collapses the seven stored codes onto four exported names: 0 and 1 give "run", 2 and 3
        /// "track", 4 and 5 "transfer", 6 "ever", anything else an empty string. For example
        /// CompletionMode 3 yields "track", although CompletionModes.track is 1.
        /// </summary>
        protected string GetCompletionModeAsString()
        {
            switch (CompletionMode)
            {
                case (byte)TriggerConfigDataset.CompletionModes.run:
                    return TriggerConfigDataset.CompletionModes.run.ToString("F");
                // This case label is the value 1, and it returns the name "run", not "track".
                case (byte)TriggerConfigDataset.CompletionModes.track:
                    return TriggerConfigDataset.CompletionModes.run.ToString("F");
                case 2:
                    return CompletionModes.track.ToString("F");
                case 3:
                    return CompletionModes.track.ToString("F");
                case 4:
                    return CompletionModes.transfer.ToString("F");
                case 5:
                    return CompletionModes.transfer.ToString("F");
                case 6:
                    return CompletionModes.ever.ToString("F");
            }
            return string.Empty;
        }

        /// <summary>
        /// True for codes 1, 3, 5 and 6; with GetCompletionModeAsString this means, for example,
        /// that code 2 exports "track" without a trigger while code 3 exports "track" with one.
        /// </summary>
        protected bool IsCompletionTriggerRequired()
        {
            switch (CompletionMode)
            {
                case (byte)CompletionModes.track:
                case 3:
                case 5:
                case 6:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Saving modes 1 and 2 need a mark trigger; DoExportTriggerConfig writes it as
        /// "keeptrigger" for 1 and "discardtrigger" for 2.
        /// </summary>
        protected bool IsMarkTriggerRequired()
        {
            switch (SavingMode)
            {
                case 1:
                case 2:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Writes this class's parameters first and the base's parameters after them, so changing
        /// the order of the calls changes the order in the output.
        /// </summary>
        public override string DoExportTriggerConfig(DatalogConfigurationWriter iw)
        {
            // The mode is exported as its name, not its byte code, using the parameter type that
            // writes the string without quotes.
            iw.WriteParameter(_paramCompletionMode, GetCompletionModeAsString(), DatalogParameterType.StringWithoutInvComma);
            if (IsCompletionTriggerRequired() == true)
            {
                iw.WriteParameter(_paramCompletionTrigger, CompletionTrigger, DatalogParameterType.String);
            }

            if (IsMarkTriggerRequired() == true)
            {
                switch (SavingMode)
                {
                    case 1:
                        // The single MarkTrigger value is exported under a different key depending
                        // on the saving mode.
                        iw.WriteParameter("keeptrigger", MarkTrigger, DatalogParameterType.String);
                        break;
                    case 2:
                        iw.WriteParameter("discardtrigger", MarkTrigger, DatalogParameterType.String);
                        break;
                }
            }

            base.DoExportTriggerConfig(iw);
            // The base export's return value is discarded; this method always returns an empty
            // string.
            return string.Empty;
        }

        [ExcludeFromCodeCoverage]
        public void ShowSpanTriggerSelection(IMalNode[] nodes)
        {
            // The span trigger selection uses the configured SelectionOptions, whereas the mark
            // trigger selection below always uses Selectable.
            ShowTriggerSelection(nodes, _paramCompletionTrigger, SelectionOptions);
        }

        [ExcludeFromCodeCoverage]
        public void ShowMarkTriggerSelection(IMalNode[] nodes)
        {
            ShowTriggerSelection(nodes, _paramMarkTrigger, TriggerSelectionOptions.Selectable);
        }
    }

    /// <summary>
    /// Wraps one trigger reference stored in a MalNode parameter whose name is given by the caller,
    /// plus a text used in the empty-trigger warning.
    /// </summary>
    public class TriggerConfigWithSingleTrigger : LoggerObject
    {
        private readonly string _paramTriggerName;
        private readonly string _triggerDescription;

        /// <summary>
        /// A null paramTriggerName makes TriggerName read as null and ignore writes.
        /// </summary>
        public TriggerConfigWithSingleTrigger(string paramTriggerName, string triggerDescription, TriggerSelectionOptions selectionOptions = TriggerSelectionOptions.Selectable)
        {
            _paramTriggerName = paramTriggerName;
            _triggerDescription = triggerDescription;
            SelectionOptions = selectionOptions;
        }

        #region IPE_set-get//-------------------------------------------------------------------------

        /// <summary>
        /// trigger name
        /// </summary>
        public string TriggerName
        {
            // Returns "" for a missing parameter value, which IsTriggerEmpty and
            // ReferencedTriggerNames then treat as no trigger.
            get { return (_paramTriggerName != null) ? MalNode.ReadParameterValue(_paramTriggerName, string.Empty).ToString() : null; }
            set { if (_paramTriggerName != null) MalNode.SetParameter(_paramTriggerName, value); }
        }

        protected string TriggerDescription
        {
            get { return _triggerDescription; }
        }

        #endregion IPE_set-get//-------------------------------------------------------------------------

        #region Selection/Test properties

        public TriggerSelectionOptions SelectionOptions
        {
            get; private set;
        }

        #endregion

        /// <summary>
        /// Runs the same empty/missing/inactive/invalid cascade as TriggerConfigDataset, but
        /// reports through the generic WarningTrigger* status ids; the empty warning names the
        /// description, the others name the trigger.
        /// </summary>
        protected ConfigurationState CheckTriggerConfiguration(string triggerName, string triggerDescription, bool isTriggerConfigEnabled, bool isTriggerMandatory)
        {
            bool isTriggerWarningEmpty = false;
            bool isTriggerWarningMissing = false;
            bool isTriggerWarningInactive = false;
            bool isTriggerWarningInvalid = false;

            if (isTriggerConfigEnabled)
            {
                isTriggerWarningEmpty = IsTriggerEmpty(triggerName);
                isTriggerWarningMissing = isTriggerWarningEmpty == false && IsTriggerMissing(triggerName);
                isTriggerWarningInactive = isTriggerWarningEmpty == false && isTriggerWarningMissing == false && IsTriggerInactive(triggerName);
                isTriggerWarningInvalid = isTriggerWarningEmpty == false && isTriggerWarningMissing == false && isTriggerWarningInactive == false && IsTriggerInvalid(triggerName);
                // The empty flag is dropped for optional triggers only after it has already
                // suppressed the other tests, so an empty optional trigger raises no warning at
                // all: empty and not mandatory gives all four flags false.
                isTriggerWarningEmpty = isTriggerWarningEmpty && isTriggerMandatory;
            }

            // Every ManageWarningStatus call runs, also when the check is disabled, so a disabled
            // check clears the four warnings instead of leaving old ones.
            return
                ManageWarningStatus(UniqueStatusId.WarningTriggerEmpty, string.Format(Configuration.Properties.Resources.WarningTriggerEmpty, triggerDescription), isTriggerWarningEmpty) |
                ManageWarningStatus(UniqueStatusId.WarningTriggerMissing, string.Format(Configuration.Properties.Resources.WarningTriggerMissing, triggerName), isTriggerWarningMissing) |
                ManageWarningStatus(UniqueStatusId.WarningTriggerInactive, string.Format(Configuration.Properties.Resources.WarningTriggerInactive, triggerName), isTriggerWarningInactive) |
                ManageWarningStatus(UniqueStatusId.WarningTriggerInvalid, string.Format(Configuration.Properties.Resources.WarningTriggerInvalid, triggerName), isTriggerWarningInvalid);
        }

        /// <summary>
        /// Shortcut that checks the trigger held by this object, using its stored name and
        /// description.
        /// </summary>
        protected ConfigurationState CheckTriggerConfiguration(bool isTriggerConfigEnabled, bool isTriggerMandatory)
        {
            return CheckTriggerConfiguration(TriggerName, TriggerDescription, isTriggerConfigEnabled, isTriggerMandatory);
        }

        public virtual ConfigurationState CheckTriggerConfiguration()
        {
            // Check properties of one trigger (IsEmpty, IsMissing, IsInactive and IsInvalid)
            //  Every configuration is mandatory.
            return CheckTriggerConfiguration(true, true);
        }

        /// <summary>
        /// Ordinal, case-sensitive comparison: only an exact match of the old name is replaced.
        /// </summary>
        public virtual void TriggerOnReferenceChanged(ReferenceChangedEventArgs referenceChangedEventArgs)
        {
            if (string.CompareOrdinal(TriggerName, referenceChangedEventArgs.OldName) == 0)
            { TriggerName = referenceChangedEventArgs.NewName; }
        }

        /// <summary>
        /// Returns a fresh list that overrides extend; an empty or unset trigger name contributes
        /// nothing.
        /// </summary>
        public virtual List<string> ReferencedTriggerNames()
        {
            var referencedTriggerNames = new List<string>();

            string triggerName = TriggerName;
            if (string.IsNullOrEmpty(triggerName) == false)
            {
                referencedTriggerNames.Add(triggerName);
            }

            return referencedTriggerNames;
        }

        [ExcludeFromCodeCoverage]
        public virtual void ShowTriggerSelection(IMalNode[] nodes)
        {
            // Opens the selection for the parameter key given to the constructor, with the options
            // chosen there.
            ShowTriggerSelection(nodes, _paramTriggerName, SelectionOptions);
        }
    }

    /// <summary>
    /// Link node whose parent is the trigger group; it mirrors the link state into the
    /// assigned-group list of the trigger with the same name as the link node.
    /// </summary>
    public class TriggerGroupLink : CustomLink
    {
        /// <summary>
        /// Before the link is deleted, removes the group name from every trigger whose type matches
        /// LinkedTriggerTypeName and whose name equals this link's name, then runs the base
        /// cleanup.
        /// </summary>
        public override void CleanupBeforeUserDelete()
        {
            List<IMalNode> triggerList = GetTriggerList();
            var linkedTriggerList = triggerList.Where(x => x.TypeName == LinkedTriggerTypeName && x.Name == MalNode.Name).ToList();

            // Each matching trigger's Extension must be a LoggerObject; the cast throws
            // InvalidCastException otherwise.
            foreach (var trigger in linkedTriggerList)
            {
                ((LoggerObject)trigger.Extension).RemoveNameFromAssignedTriggerGroups(MalNode.ParentMalNode.Name);
            }
            base.CleanupBeforeUserDelete();
        }

        /// <summary>
        /// The base class reads the link's on/off state from the "attachToGroup" parameter.
        /// </summary>
        protected override string ParameterNameLinkActive { get { return "attachToGroup"; } }
        public string LinkedTriggerTypeName { get { return MalNode.ReadParameterValue("LinkedTriggerTypeName", string.Empty).ToString(); } }
        /// <summary>
        /// True only for the exact type name "ScriptTrigger" stored in the LinkedTriggerTypeName
        /// parameter.
        /// </summary>
        public bool IsScriptTrigger { get { return LinkedTriggerTypeName == "ScriptTrigger"; } }

        public override void SyncParameters()
        {
        }

        /// <summary>
        /// Applies a new "attachToGroup" value: true adds the parent group's name to the linked
        /// trigger, false removes it.
        /// </summary>
        public void NotificationAttachToGroup(bool newValue)
        {
            // Links whose grandparent node is a MonitoringRangeChannel are left alone, so their
            // triggers' group lists are not changed here.
            if (MalNode.ParentMalNode != null && MalNode.ParentMalNode.ParentMalNode != null && MalNode.ParentMalNode.ParentMalNode.Extension is MonitoringRangeChannel)
            {
                return;
            }
            List<IMalNode> triggerList = GetTriggerList();
            // The trigger is found by name alone here, unlike CleanupBeforeUserDelete, which also
            // matches the type; with no match the call does nothing.
            IMalNode linkedTrigger = triggerList.Find(x => x.Name == MalNode.Name);
            if (linkedTrigger == null)
                return;

            if (newValue)
            {
                ((LoggerObject)linkedTrigger.Extension).AddNameToAssignedTriggerGroups(MalNode.ParentMalNode.Name);
            }
            else
            {
                ((LoggerObject)linkedTrigger.Extension).RemoveNameFromAssignedTriggerGroups(MalNode.ParentMalNode.Name);
            }
        }
    }

    /// <summary>
    /// Base for bus connectors; BusType is derived from the subclass's GetBusType, and connectors
    /// can be reordered by channel number.
    /// </summary>
    public abstract class ConnectorBusCore : Connector, IBusType, ISupportSubConfig
    {
        #region IPE_set-get//-------------------------------------------------------------------------

        /// <summary>
        /// Connector.BusType
        /// </summary>
        public string BusType { get { return GetBusType(); } }

        #endregion IPE_set-get//-------------------------------------------------------------------------

        public abstract string GetBusType();

        /// <summary>
        /// Type names of the nodes that are sorted together; by default only this connector's own
        /// type, and overrides can widen the set.
        /// </summary>
        protected virtual List<string> AssociatedTemplateNamesSort()
        {
            return new List<string> { MalNode.TypeName };
        }

        /// <summary>
        /// The nodes argument is not read; the sort always covers the whole MalSystem with this
        /// connector as template.
        /// </summary>
        public void SortConnectorsAfterChannelNumber(IMalNode[] nodes)
        {
            SortConnectorsAfterChannelNumberType(MalNode.MalSystem, this);
        }

        /// <summary>
        /// Moves the matching connectors to the front of the template's parent in ascending channel
        /// order. Example: channels 3, 1, 3, 2 end up at positions 0, 1, 2 as channels 1, 2 and the
        /// first 3; the second 3 is not moved.
        /// </summary>
        public static void SortConnectorsAfterChannelNumberType(IMalSystem malSystem, ConnectorBusCore templateNode)
        {
            // Get all connector nodes
            var useTemplateNames = templateNode.AssociatedTemplateNamesSort();
            // Lazy query over the system's children; it is consumed completely when the dictionary
            // is filled, before any node is moved.
            IEnumerable<IMalNode> connectors = ((IMalNode)malSystem).ChildMalNodeList.Where(x => useTemplateNames.Contains(x.TypeName));

            // Sort connector, which are stored in a sortableConnector list
            var sortableConnectors = new SortedDictionary<int, IMalNode>();
            // The SortedDictionary gives ascending channel order, and filling it first keeps the
            // node moves from running while the child list is still being enumerated.
            foreach (IMalNode connector in connectors)
            {
                ushort channelNumber = ((Connector)connector.Extension).ChannelNumber;
                // On a duplicate channel number only the first connector found is kept; the others
                // stay where they are.
                if (!sortableConnectors.ContainsKey(channelNumber))
                {
                    sortableConnectors.Add(channelNumber, connector);
                }
            }

            // Move those nodes to the first position in the tree, but sorted!
            IMalNode malNodeParent = templateNode.MalNode.ParentMalNode;
            // Positions start at 0, so the sorted connectors take the first slots under the
            // parent, ahead of every other child.
            int i = 0;
            foreach (KeyValuePair<int, IMalNode> kvp in sortableConnectors)
            {
                malNodeParent.MoveComponent(kvp.Value, i);
                i++;
            }

            // Both status messages are added after every sort, even when no connector was moved.
            templateNode.MalNode.AddStatusInformation(Configuration.Properties.Resources.InformationConnectorSortingSuccess);
            templateNode.MalNode.AddStatusInformation(Configuration.Properties.Resources.InformationUpdateOfTreeGuiRequired);
        }
    }


    #endregion configuration//-------------------------------------------------
}
