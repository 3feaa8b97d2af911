/*
 * Holds a trigger mode, start and stop trigger references, and pre/post times, all stored as
 * parameters on the owning MalNode under names fixed at construction. The mode decides which
 * triggers CheckTriggerConfiguration verifies and which parameters DoExportTriggerConfig writes,
 * so changing Mode changes both validation and export. Validation runs each verifiable trigger
 * through empty, missing, inactive and invalid checks and combines the warning states into one
 * ConfigurationState. Rename handling and the referenced-name list work on the start and stop
 * properties regardless of mode. Derived classes extend checking, references and export through
 * the virtual members.
 */
using System.Diagnostics.CodeAnalysis;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class TriggerConfigWithStartStop : LoggerObject
    {
        /// <summary>
        /// These MalNode parameter names are also used as the datalog keys on export. A null name
        /// makes the matching property read null, or ContinuousAcquisition for the mode, and ignore
        /// writes.
        /// </summary>
        private readonly string _paramTriggerMode;
        private readonly string _paramStartTrigger;
        private readonly string _paramStopTrigger;
        private readonly string _paramPreTime;
        private readonly string _paramPostTime;

        /// <summary>
        /// Human-readable labels used in the empty-trigger warnings, where there is no trigger name
        /// to show. Derived classes can replace them through the protected properties.
        /// </summary>
        private string _startTriggerDescription = Configuration.Properties.Resources.StartTrigger;
        private string _stopTriggerDescription = Configuration.Properties.Resources.StopTrigger;


        protected TriggerConfigWithStartStop(string paramTriggerMode = "triggerMode",
            string paramStartTrigger = "start", 
            string paramStopTrigger = "stop", 
            string paramPreTime = "pretime", 
            string paramPostTime = "posttime",
            TriggerSelectionOptions selectionOptions = TriggerSelectionOptions.Selectable)
        {
            _paramTriggerMode = paramTriggerMode;
            _paramStartTrigger = paramStartTrigger;
            _paramStopTrigger = paramStopTrigger;
            _paramPreTime = paramPreTime;
            _paramPostTime = paramPostTime;
            SelectionOptions = selectionOptions;
        }

        protected string StartTriggerDescription
        {
            get => _startTriggerDescription;
            set => _startTriggerDescription = value;
        }

        protected string StopTriggerDescription
        {
            get => _stopTriggerDescription;
            set => _stopTriggerDescription = value;
        }

        public TriggerSelectionOptions SelectionOptions { get; private set; }

        /// <summary>
        /// When isTriggerConfigEnabled is false, or in any mode other than the two switch cases,
        /// neither trigger is verified. All flags then stay false, and all eight statuses are still
        /// passed to ManageWarningStatus with false.
        /// </summary>
        protected ConfigurationState CheckTriggerConfiguration(bool isTriggerConfigEnabled)
        {
            var result = ConfigurationState.Ok;
            bool startTriggerIsVerifiable = false;
            bool stopTriggerIsVerifiable = false;

            if (isTriggerConfigEnabled)
            {
                switch (Mode)
                {
                    case TriggerConfigMode.StartAndStopTrigger:
                        {
                            startTriggerIsVerifiable = true;
                            stopTriggerIsVerifiable = true;
                            break;
                        }
                    // In this mode only the start trigger is verified. The stop trigger is neither
                    // checked nor exported.
                    case TriggerConfigMode.StartIsInvertedStop:
                        {
                            startTriggerIsVerifiable = true;
                            break;
                        }
                }
            }

            var triggerEmpty = false;
            var triggerMissing = false;
            var triggerInactive = false;
            var triggerInvalid = false;
            if (startTriggerIsVerifiable)
            {
                // Start trigger
                triggerEmpty = IsTriggerEmpty(StartTrigger);
                // The checks are chained so each runs only when the earlier ones failed, so at
                // most one of empty, missing, inactive or invalid ends true. Example: an empty
                // StartTrigger gives triggerEmpty true, and the other three checks are skipped.
                triggerMissing = !triggerEmpty && IsTriggerMissing(StartTrigger);
                triggerInactive = !triggerEmpty && !triggerMissing && IsTriggerInactive(StartTrigger);
                triggerInvalid = !triggerEmpty && !triggerMissing && !triggerInactive && IsTriggerInvalid(StartTrigger);
            }

            // The empty message names the description rather than the trigger, because the trigger
            // name is empty in that case. The other messages name the trigger.
            result |= ManageWarningStatus(UniqueStatusId.WarningStartTriggerEmpty, 
                string.Format(Configuration.Properties.Resources.WarningTriggerEmpty, StartTriggerDescription), triggerEmpty);
            result |= ManageWarningStatus(UniqueStatusId.WarningStartTriggerMissing, 
                string.Format(Configuration.Properties.Resources.WarningTriggerMissing, StartTrigger), triggerMissing);
            result |= ManageWarningStatus(UniqueStatusId.WarningStartTriggerInactive,
                string.Format(Configuration.Properties.Resources.WarningTriggerInactive, StartTrigger), triggerInactive);
            result |= ManageWarningStatus(UniqueStatusId.WarningStartTriggerInvalid, 
                string.Format(Configuration.Properties.Resources.WarningTriggerInvalid, StartTrigger), triggerInvalid);

            // Reset here so the start trigger's flags never carry into the stop trigger's statuses
            // when the stop trigger is not verifiable.
            triggerEmpty = false;
            triggerMissing = false;
            triggerInactive = false;
            triggerInvalid = false;
            if (stopTriggerIsVerifiable)
            {
                // Stop trigger
                triggerEmpty = IsTriggerEmpty(StopTrigger);
                triggerMissing = !triggerEmpty && IsTriggerMissing(StopTrigger);
                triggerInactive = !triggerEmpty && !triggerMissing && IsTriggerInactive(StopTrigger);
                triggerInvalid = !triggerEmpty && !triggerMissing && !triggerInactive && IsTriggerInvalid(StopTrigger);
            }

            result |= ManageWarningStatus(UniqueStatusId.WarningStopTriggerEmpty,
                string.Format(Configuration.Properties.Resources.WarningTriggerEmpty, StopTriggerDescription), triggerEmpty);
            result |= ManageWarningStatus(UniqueStatusId.WarningStopTriggerMissing, 
                string.Format(Configuration.Properties.Resources.WarningTriggerMissing, StopTrigger), triggerMissing);
            result |= ManageWarningStatus(UniqueStatusId.WarningStopTriggerInactive,
                string.Format(Configuration.Properties.Resources.WarningTriggerInactive, StopTrigger), triggerInactive);
            result |= ManageWarningStatus(UniqueStatusId.WarningStopTriggerInvalid, 
                string.Format(Configuration.Properties.Resources.WarningTriggerInvalid, StopTrigger), triggerInvalid);
            return result;
        }

        public virtual ConfigurationState CheckTriggerConfiguration()
        {
            return CheckTriggerConfiguration(true);
        }

        /// <summary>
        /// The match is ordinal and case-sensitive. Start and stop are compared independently, so a
        /// name used by both is renamed in both, whatever the current mode.
        /// </summary>
        public virtual void TriggerOnReferenceChanged(ReferenceChangedEventArgs referenceChangedEventArgs)
        {
            if (string.CompareOrdinal(StartTrigger, referenceChangedEventArgs.OldName) == 0)
            {
                StartTrigger = referenceChangedEventArgs.NewName;
            }
            if (string.CompareOrdinal(StopTrigger, referenceChangedEventArgs.OldName) == 0)
            {
                StopTrigger = referenceChangedEventArgs.NewName;
            }
        }

        /// <summary>
        /// Lists the non-empty start and then stop names regardless of Mode. A stop trigger that is
        /// neither verified nor exported in the current mode is still reported.
        /// </summary>
        public virtual System.Collections.Generic.List<string> ReferencedTriggerNames()
        {
            var result = new System.Collections.Generic.List<string>();
            var startName = StartTrigger;
            if (!string.IsNullOrEmpty(startName))
            {
                result.Add(startName);
            }
            var stopName = StopTrigger;
            if (!string.IsNullOrEmpty(stopName))
            {
                result.Add(stopName);
            }
            return result;
        }
        #region config by reference / custom influence
        public TriggerConfigMode Mode
        {
            // The stored int is cast to TriggerConfigMode, with 0 as the default for an unset
            // parameter. The setter stores the enum's int value.
            get => (TriggerConfigMode) (_paramTriggerMode == null ? (int)TriggerConfigMode.ContinuousAcquisition : MalNode.ReadParameterValue(_paramTriggerMode, 0));
            set
            {
                if (_paramTriggerMode == null) { return; }
                MalNode.SetParameter(_paramTriggerMode, (int) value);
            }
        }

        public string StartTrigger
        {
            // Read fresh from the MalNode each time, defaulting to an empty string when unset.
            get => _paramStartTrigger == null ? null : MalNode.ReadParameterValue(_paramStartTrigger, string.Empty).ToString();
            set
            {
                if (_paramStartTrigger == null) { return; }
                MalNode.SetParameter(_paramStartTrigger, value);
            }
        }

        public string StopTrigger
        {
            get => _paramStopTrigger == null ? null : MalNode.ReadParameterValue(_paramStopTrigger, string.Empty).ToString();
            set
            {
                if (_paramStopTrigger == null) { return; }
                MalNode.SetParameter(_paramStopTrigger, value);
            }
        }

        #endregion

        /// <summary>
        /// Ausgabe der Konfiguration in Datalog
        /// </summary>
        /// <param name="iw">ConfigurationWriter</param>
        /// <returns>liefere einen evtl. Kommentar zur PID Konfiguration</returns>
        public virtual string DoExportTriggerConfig(DatalogConfigurationWriter iw)
        {
            // The keys are the local parameter names. The times are written by passing the MalNode
            // itself with the Milliseconds type. ContinuousAcquisition, and every mode without a
            // case here, writes nothing at this level.
            switch (Mode)
            {
                case TriggerConfigMode.StartAndStopTrigger:
                    iw.WriteParameter(_paramStartTrigger, StartTrigger, DatalogParameterType.String);
                    iw.WriteParameter(_paramStopTrigger, StopTrigger, DatalogParameterType.String);
                    iw.WriteParameter(_paramPreTime, MalNode, DatalogParameterType.Milliseconds);
                    iw.WriteParameter(_paramPostTime, MalNode, DatalogParameterType.Milliseconds);
                    break;
                case TriggerConfigMode.StartIsInvertedStop:
                    iw.WriteParameter(_paramStartTrigger, StartTrigger, DatalogParameterType.String);
                    iw.WriteParameter(_paramPreTime, MalNode, DatalogParameterType.Milliseconds);
                    iw.WriteParameter(_paramPostTime, MalNode, DatalogParameterType.Milliseconds);
                    break;
                case TriggerConfigMode.ContinuousAcquisition:
                    break;
            }

            // Always returns an empty string.
            return string.Empty;
        }

        #region selection dialog
        [ExcludeFromCodeCoverage]
        public void ShowStartTriggerSelection(IMalNode[] nodes)
        {
            // Passes the SelectionOptions given at construction to the dialog.
            ShowTriggerSelection(nodes, _paramStartTrigger, SelectionOptions, null);
        }

        [ExcludeFromCodeCoverage]
        public void ShowStopTriggerSelection(IMalNode[] nodes)
        {
            ShowTriggerSelection(nodes, _paramStopTrigger, SelectionOptions, null);
        }
        #endregion
    }
}
