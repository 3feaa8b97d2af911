using System.Diagnostics.CodeAnalysis;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    /// <summary>
    /// Class for trigger configuration for a connector bus
    /// </summary>
    public abstract class TriggerConfigForConnectorBus : ConnectorBus
    {
        /// <summary>
        /// Parameter name of param bus check active
        /// </summary>
        private readonly string _paramBusCheckActive = "busCheckActive";

        /// <summary>
        /// Parameter name of the param bus check mode
        /// </summary>
        private readonly string _paramBusCheckMode = "busCheckMode";

        /// <summary>
        /// Parameter name of the param bus check start trigger
        /// </summary>
        private readonly string _paramBusCheckStarttrigger = "busCheckStarttrigger";

        /// <summary>
        /// Parameter name of the param bus check stop trigger
        /// </summary>
        private readonly string _paramBusCheckStoptrigger = "busCheckStoptrigger";

        /// <summary>
        /// Parameter name of the param bus check timeout
        /// </summary>
        private readonly string _paramBusCheckTimeout = "busCheckTimeout";

        /// <summary>
        /// Protected constructor
        /// </summary>
        protected TriggerConfigForConnectorBus(TriggerSelectionOptions selectionOptions = TriggerSelectionOptions.Selectable)
        {
            // Selection options are fixed at construction; the property has a private setter, and
            // both trigger selection dialogs of this object use them.
            SelectionOptions = selectionOptions;
        }

        /// <summary>
        /// Gets the depedent trigger selection options
        /// </summary>
        public TriggerSelectionOptions SelectionOptions { get; private set; }

        /// <summary>
        /// Check connector bus trigger configuration
        /// </summary>
        public ConfigurationState CheckTriggerConfiguration()
        {
            // Only the bus check triggers of this connector bus are checked here.
            return CheckBusCheckTriggerConfiguration();   // The Systems configuration will be checked within the system class
        }

        /// <summary>
        /// Check the bus check trigger configuration
        /// </summary>
        public ConfigurationState CheckBusCheckTriggerConfiguration()
        {
            // The result starts as Ok and every warning state is OR-combined into it, so one
            // raised warning stays in the returned state.
            var result = ConfigurationState.Ok;

            // Global mode takes its settings from the system, so it is flagged when the system's
            // global bus check is switched off. An inactive bus check never raises this warning.
            var busCheckModeGlobalInvalid = BusCheckActive && BusCheckMode == TriggerConfigMode.Global && !GetSystem().UseGlobalBusCheck;
            // Called on every run with the current flag, whether true or false.
            result |= ManageWarningStatus(UniqueStatusId.WarningGlobalBusCheckDisabled, Configuration.Properties.Resources.WarningGlobalBusCheckDisabled, busCheckModeGlobalInvalid);

            // We will look for triggers if bus check is active and not constant acquisition mode
            var startCheck = false;
            var stopCheck = false;
            // When bus check is inactive, both flags stay false and no trigger warning can be
            // raised below.
            if (BusCheckActive)
            {
                // A mode value that matches none of these cases leaves both flags false.
                switch (BusCheckMode)
                {
                    case TriggerConfigMode.Global:
                        // Nothing must be checked here  because settings are used from referenced system
                        break;
                    case TriggerConfigMode.ContinuousAcquisition:
                        break;
                    case TriggerConfigMode.StartAndStopTrigger:
                        startCheck = true;
                        stopCheck = true;
                        break;
                    // Only the start trigger is used in this mode. The stop trigger is neither
                    // checked nor exported.
                    case TriggerConfigMode.StartIsInvertedStop:
                        startCheck = true;
                        break;
                }
            }

            // Reset variables for start trigger error checking
            var busCheckStartTriggerEmpty = false;
            var busCheckStartTriggerMissing = false;
            var busCheckStartTriggerInactive = false;
            var busCheckStartTriggerInvalid = false;
            // The four checks form a chain: each one runs only if all the earlier ones were false.
            // So at most one start warning is raised per run, the first failing one in the order
            // empty, missing, inactive, invalid.
            if (startCheck)
            {
                // Check if strings are empty
                busCheckStartTriggerEmpty = IsTriggerEmpty(BusCheckStarttrigger);
                // If not empty, check if this trigger exists
                busCheckStartTriggerMissing = (!busCheckStartTriggerEmpty) && IsTriggerMissing(BusCheckStarttrigger);
                // If not empty and if this trigger exists, check if the activation logics are not always false
                busCheckStartTriggerInactive = (!busCheckStartTriggerEmpty) && (!busCheckStartTriggerMissing) && IsTriggerInactive(BusCheckStarttrigger);
                // If not empty, if this trigger exists and if the activation logic is not always false, check if the logics are valid
                busCheckStartTriggerInvalid = (!busCheckStartTriggerEmpty) && (!busCheckStartTriggerMissing) && (!busCheckStartTriggerInactive) && IsTriggerInvalid(BusCheckStarttrigger);
            }
            // All four start warnings are passed to ManageWarningStatus even when startCheck is
            // false, and then with false. The empty warning uses the generic start trigger text,
            // because there is no name to show; the others show the configured name.
            result |= ManageWarningStatus(UniqueStatusId.WarningBusCheckStartTriggerEmpty, string.Format(Configuration.Properties.Resources.WarningTriggerEmpty, Configuration.Properties.Resources.StartTrigger), busCheckStartTriggerEmpty);
            result |= ManageWarningStatus(UniqueStatusId.WarningBusCheckStartTriggerMissing, string.Format(Configuration.Properties.Resources.WarningTriggerMissing, BusCheckStarttrigger), busCheckStartTriggerMissing);
            result |= ManageWarningStatus(UniqueStatusId.WarningBusCheckStartTriggerInactive, string.Format(Configuration.Properties.Resources.WarningTriggerInactive, BusCheckStarttrigger), busCheckStartTriggerInactive);
            result |= ManageWarningStatus(UniqueStatusId.WarningBusCheckStartTriggerInvalid, string.Format(Configuration.Properties.Resources.WarningTriggerInvalid, BusCheckStarttrigger), busCheckStartTriggerInvalid);

            // Reset variables for stop trigger error checking
            var busCheckStopTriggerEmpty = false;
            var busCheckStopTriggerMissing = false;
            var busCheckStopTriggerInactive = false;
            var busCheckStopTriggerInvalid = false;
            // Same chain as for the start trigger. Only StartAndStopTrigger sets stopCheck.
            if (stopCheck)
            {
                // Check if strings are empty
                busCheckStopTriggerEmpty = IsTriggerEmpty(BusCheckStoptrigger);
                // If not empty, check if this trigger exists
                busCheckStopTriggerMissing = (!busCheckStopTriggerEmpty) && IsTriggerMissing(BusCheckStoptrigger);
                // If not empty and if this trigger exists, check if the activation logics are not always false
                busCheckStopTriggerInactive = (!busCheckStopTriggerEmpty) && (!busCheckStopTriggerMissing) && IsTriggerInactive(BusCheckStoptrigger);
                // If not empty, if this trigger exists and if the activation logic is not always false, check if the logics are valid
                busCheckStopTriggerInvalid = (!busCheckStopTriggerEmpty) && (!busCheckStopTriggerMissing) && (!busCheckStopTriggerInactive) && IsTriggerInvalid(BusCheckStoptrigger);
            }
            result |= ManageWarningStatus(UniqueStatusId.WarningBusCheckStopTriggerEmpty, string.Format(Configuration.Properties.Resources.WarningTriggerEmpty, Configuration.Properties.Resources.StopTrigger), busCheckStopTriggerEmpty);
            result |= ManageWarningStatus(UniqueStatusId.WarningBusCheckStopTriggerMissing, string.Format(Configuration.Properties.Resources.WarningTriggerMissing, BusCheckStoptrigger), busCheckStopTriggerMissing);
            result |= ManageWarningStatus(UniqueStatusId.WarningBusCheckStopTriggerInactive, string.Format(Configuration.Properties.Resources.WarningTriggerInactive, BusCheckStoptrigger), busCheckStopTriggerInactive);
            result |= ManageWarningStatus(UniqueStatusId.WarningBusCheckStopTriggerInvalid, string.Format(Configuration.Properties.Resources.WarningTriggerInvalid, BusCheckStoptrigger), busCheckStopTriggerInvalid);

            return result;
        }

        /// <summary>
        /// Called when the name of a trigger has been changed to update all trigger references.
        /// </summary>
        /// <param name="referenceChangedEventArgs">Event arguments</param>
        public void TriggerOnReferenceChanged(ReferenceChangedEventArgs referenceChangedEventArgs)
        {
            // The comparison is ordinal, so only an exact, case-sensitive match is renamed.
            if (string.CompareOrdinal(BusCheckStarttrigger, referenceChangedEventArgs.OldName) == 0)
            {
                BusCheckStarttrigger = referenceChangedEventArgs.NewName;
            }
            // This is a separate if, not else-if, so a trigger used as both start and stop is
            // renamed in both.
            if (string.CompareOrdinal(BusCheckStoptrigger, referenceChangedEventArgs.OldName) == 0)
            {
                BusCheckStoptrigger = referenceChangedEventArgs.NewName;
            }
        }

        /// <summary>
        /// Returns a list containing the trigger names this object references.
        /// </summary>
        public System.Collections.Generic.List<string> ReferencedTriggerNames()
        {
            // Names are listed regardless of BusCheckActive and BusCheckMode, so triggers stay
            // referenced while bus check is off.
            var result = new System.Collections.Generic.List<string>();
            var startTrigger = BusCheckStarttrigger;
            if (!string.IsNullOrEmpty(startTrigger))
            {
                result.Add(startTrigger);
            }
            var stopTrigger = BusCheckStoptrigger;
            // Null or empty names are left out. A name used as both start and stop appears twice.
            if (!string.IsNullOrEmpty(stopTrigger))
            {
                result.Add(stopTrigger);
            }
            return result;
        }

        /// <summary>
        /// Gets or sets the bus check settings active flag
        /// </summary>
        public bool BusCheckActive
        {
            get
            {
                if (_paramBusCheckActive == null)
                {
                    return false;
                }
                // The stored value must be a boxed bool, or the cast throws InvalidCastException.
                return (bool)MalNode.ReadParameterValue(_paramBusCheckActive, false);
            }
            set
            {
                if (_paramBusCheckActive == null)
                {
                    return;
                }
                MalNode.SetParameter(_paramBusCheckActive, value);
            }
        }

        /// <summary>
        /// Gets or sets the bus check check mode.
        /// </summary>
        public TriggerConfigMode BusCheckMode
        {
            get
            {
                if (_paramBusCheckMode == null)
                {
                    return TriggerConfigMode.ContinuousAcquisition;
                }
                // -1 is passed as the default and the value is cast to the mode without a range
                // check. A value matching no switch case makes the check skip both triggers and
                // makes the export write an empty buscheck element.
                return (TriggerConfigMode)(int)MalNode.ReadParameterValue(_paramBusCheckMode, -1);
            }
            set
            {
                if (_paramBusCheckMode == null)
                {
                    return;
                }
                // Stored as int so the (int) unboxing in the getter succeeds.
                MalNode.SetParameter(_paramBusCheckMode, (int)value);
            }
        }

        /// <summary>
        /// Gets or sets the bus check check start trigger
        /// </summary>
        public string BusCheckStarttrigger
        {
            get
            {
                if (_paramBusCheckStarttrigger == null)
                {
                    return null;
                }
                // string.Empty is passed as the default, and ToString turns the stored value into
                // the trigger name.
                return MalNode.ReadParameterValue(_paramBusCheckStarttrigger, string.Empty).ToString();
            }
            set
            {
                if (_paramBusCheckStarttrigger == null)
                {
                    return;
                }
                MalNode.SetParameter(_paramBusCheckStarttrigger, value);
            }
        }

        /// <summary>
        /// Gets or sets the bus check stop trigger
        /// </summary>
        public string BusCheckStoptrigger
        {
            get
            {
                if (_paramBusCheckStoptrigger == null)
                {
                    return null;
                }
                return MalNode.ReadParameterValue(_paramBusCheckStoptrigger, string.Empty).ToString();
            }
            set
            {
                if (_paramBusCheckStoptrigger == null)
                {
                    return;
                }
                MalNode.SetParameter(_paramBusCheckStoptrigger, value);
            }
        }

        /// <summary>
        /// Gets or sets the bus check timeout
        /// </summary>
        public double BusCheckTimeout
        {
            get
            {
                if (_paramBusCheckTimeout == null)
                {
                    return 30d;
                }
                // 30 is passed as the default. The stored value must be a boxed double for the
                // cast to succeed.
                return (double)MalNode.ReadParameterValue(_paramBusCheckTimeout, 30d);
            }
            set
            {
                if (_paramBusCheckTimeout == null)
                {
                    return;
                }
                MalNode.SetParameter(_paramBusCheckTimeout, value);
            }
        }

        /// <summary>
        /// Exports the bus check settings
        /// </summary>
        public string DoExportBusCheckSettings(DatalogConfigurationWriter iw)
        {
            // When bus check is inactive nothing is written, not even the buscheck element.
            if (!BusCheckActive)
            {
                return string.Empty;
            }

            // The returned string is always empty; all output goes through iw.
            iw.WriteOpenTag("buscheck");

            switch (BusCheckMode)
            {
                // Continuous acquisition exports only the timeout. The other modes write start,
                // then stop where it is used, then the timeout.
                case TriggerConfigMode.ContinuousAcquisition:
                    iw.WriteParameter("timeout", BusCheckTimeout, DatalogParameterType.Milliseconds);
                    break;

                case TriggerConfigMode.StartAndStopTrigger:
                    iw.WriteParameter("start", BusCheckStarttrigger, DatalogParameterType.String);
                    iw.WriteParameter("stop", BusCheckStoptrigger, DatalogParameterType.String);
                    iw.WriteParameter("timeout", BusCheckTimeout, DatalogParameterType.Milliseconds);
                    break;

                case TriggerConfigMode.StartIsInvertedStop:
                    iw.WriteParameter("start", BusCheckStarttrigger, DatalogParameterType.String);
                    iw.WriteParameter("timeout", BusCheckTimeout, DatalogParameterType.Milliseconds);
                    break;

                case TriggerConfigMode.Global:
                    // Nothing must be exported  because settings are used from referenced system
                    break;
            }

            // The element is closed in every mode, so Global mode and unlisted modes produce an
            // empty buscheck element.
            iw.WriteCloseTag("buscheck");

            return string.Empty;
        }

        /// <summary>
        /// Shows the trigger selection dialog.
        /// </summary>
        /// <param name="nodes">Nodes</param>
        [ExcludeFromCodeCoverage]
        public void ShowBusCheckStartTriggerSelection(IMalNode[] nodes)
        {
            // The parameter name is passed, not its current value.
            ShowTriggerSelection(nodes, _paramBusCheckStarttrigger, SelectionOptions, null);
        }

        /// <summary>
        /// Shows the trigger selection dialog.
        /// </summary>
        /// <param name="nodes">Nodes</param>
        [ExcludeFromCodeCoverage]
        public void ShowBusCheckStopTriggerSelection(IMalNode[] nodes)
        {
            // The parameter name is passed, not its current value.
            ShowTriggerSelection(nodes, _paramBusCheckStoptrigger, SelectionOptions, null);
        }
    }
}
