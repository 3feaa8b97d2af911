using System.Diagnostics.CodeAnalysis;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    /// <summary>
    /// Class for trigger configuration for system
    /// </summary>
    public class TriggerConfigForSystem : LoggerObject
    {
        /// <summary>
        /// Previous signal-check mode of the system setup
        /// </summary>
        private TriggerConfigMode _previousGlobalSignalCheckMode;

        /// <summary>
        /// Previous signal-check start trigger of the system setup
        /// </summary>
        private string _previousGlobalSignalCheckStartTrigger;

        /// <summary>
        /// Previous signal-check stop trigger of the system setup
        /// </summary>
        private string _previousGlobalSignalCheckStopTrigger;

        /// <summary>
        /// Previous signal-check timeout of the system setup
        /// </summary>
        private double _previousGlobalSignalCheckTimeout;

        /// <summary>
        /// Previous bus-check mode of the system setup
        /// </summary>
        private TriggerConfigMode _previousGlobalBusCheckMode;

        /// <summary>
        /// Previous bus-check start trigger of the system setup
        /// </summary>
        private string _previousGlobalBusCheckStartTrigger;

        /// <summary>
        /// Previous bus-check stop trigger of the system setup
        /// </summary>
        private string _previousGlobalBusCheckStopTrigger;

        /// <summary>
        /// Previous bus-check timeout of the system setup
        /// </summary>
        private double _previousGlobalBusCheckTimeout;

        /// <summary>
        /// Parameter name of param system signal check active flag
        /// </summary>
        private readonly string _paramSignalCheckActive = "signalCheckActive";

        /// <summary>
        /// Parameter name of the param system signal check mode
        /// </summary>
        private readonly string _paramSignalCheckMode = "signalCheckMode";

        /// <summary>
        /// Parameter name of the param system signal check start trigger
        /// </summary>
        private readonly string _paramSignalCheckStarttrigger = "signalCheckStarttrigger";

        /// <summary>
        /// Parameter name of the param system signal check stop trigger
        /// </summary>
        private readonly string _paramSignalCheckStoptrigger = "signalCheckStoptrigger";

        /// <summary>
        /// Parameter name of the param system signal check timeout
        /// </summary>
        private readonly string _paramSignalCheckTimeout = "signalCheckTimeout";

        /// <summary>
        /// Parameter name of param system bus check active flag
        /// </summary>
        private readonly string _paramBusCheckActive = "busCheckActive";

        /// <summary>
        /// Parameter name of the param system bus check mode
        /// </summary>
        private readonly string _paramBusCheckMode = "busCheckMode";

        /// <summary>
        /// Parameter name of the param system bus check start trigger
        /// </summary>
        private readonly string _paramBusCheckStarttrigger = "busCheckStarttrigger";

        /// <summary>
        /// Parameter name of the param system bus check stop trigger
        /// </summary>
        private readonly string _paramBusCheckStoptrigger = "busCheckStoptrigger";

        /// <summary>
        /// Parameter name of the param system bus check timeout
        /// </summary>
        private readonly string _paramBusCheckTimeout = "busCheckTimeout";

        /// <summary>
        /// Protected constructor
        /// </summary>
        protected TriggerConfigForSystem(TriggerSelectionOptions selectionOptions = TriggerSelectionOptions.Selectable)
        {
            // Selection options are fixed at construction; the property has a private setter, and
            // all four trigger selection dialogs use them.
            SelectionOptions = selectionOptions;
        }

        /// <summary>
        /// Gets the depedent trigger selection options
        /// </summary>
        public TriggerSelectionOptions SelectionOptions { get; private set; }

        /// <summary>
        /// Check system trigger configuration
        /// </summary>
        public ConfigurationState CheckTriggerConfiguration()
        {
            // Both checks always run, because | on the state does not short-circuit. Their
            // warnings are combined into one state.
            return ConfigurationState.Ok | CheckSignalCheckTriggerConfiguration() | CheckBusCheckTriggerConfiguration();
        }

        /// <summary>
        /// Check trigger configuration for signal check
        /// </summary>
        private ConfigurationState CheckSignalCheckTriggerConfiguration()
        {
            // The result starts as Ok and each warning state is OR-combined into it, so any raised
            // warning remains in the returned value.
            var result = ConfigurationState.Ok;
            var startCheck = false;
            var stopCheck = false;

            // We will look for triggers if global check is enabled, and not constant acquisition mode.
            if (UseGlobalSignalCheck)
            {
                // There is no Global case here, so a Global value, like any unlisted mode, leaves
                // both flags false and no trigger is checked.
                switch (GlobalSignalCheckMode)
                {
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
            var empty = false;
            var missing = false;
            var inactive = false;
            var invalid = false;

            // The four checks form a chain: each runs only if all the earlier ones were false. So
            // at most one start warning is raised, the first failing one in the order empty,
            // missing, inactive, invalid.
            if (startCheck)
            {
                // Check for empty strings
                empty = IsTriggerEmpty(GlobalSignalCheckStartTrigger);
                // If not empty, check if trigger exists
                missing = (!empty) && IsTriggerMissing(GlobalSignalCheckStartTrigger);
                // If not empty and exists, check if activation is not always false
                inactive = !empty && !missing && IsTriggerInactive(GlobalSignalCheckStartTrigger);
                // If not empty, exists and activation is not always false, check if the logics are valid
                invalid = !empty && !missing && !inactive && IsTriggerInvalid(GlobalSignalCheckStartTrigger);
            }

            // All four warnings are passed to ManageWarningStatus on every run, with false when
            // startCheck is off. The empty warning uses the generic start trigger text because
            // there is no name to show.
            result |= ManageWarningStatus(UniqueStatusId.WarningSignalCheckStartTriggerEmpty,
                string.Format(Configuration.Properties.Resources.WarningTriggerEmpty, Configuration.Properties.Resources.StartTrigger),
                empty);
            result |= ManageWarningStatus(UniqueStatusId.WarningSignalCheckStartTriggerMissing,
                string.Format(Configuration.Properties.Resources.WarningTriggerMissing, GlobalSignalCheckStartTrigger),
                missing);
            result |= ManageWarningStatus(UniqueStatusId.WarningSignalCheckStartTriggerInactive,
                string.Format(Configuration.Properties.Resources.WarningTriggerInactive, GlobalSignalCheckStartTrigger),
                inactive);
            result |= ManageWarningStatus(UniqueStatusId.WarningSignalCheckStartTriggerInvalid,
                string.Format(Configuration.Properties.Resources.WarningTriggerInvalid, GlobalSignalCheckStartTrigger),
                invalid);

            // Reset variables for stop trigger error checking
            empty = false;
            missing = false;
            inactive = false;
            invalid = false;

            // The reset above is required because the flags are shared with the start check.
            // Without it, when stopCheck is false, the start results would be reported under the
            // stop warning ids.
            if (stopCheck)
            {
                // Check for empty strings
                empty = IsTriggerEmpty(GlobalSignalCheckStopTrigger);
                // If not empty, check if trigger exists
                missing = (!empty) && IsTriggerMissing(GlobalSignalCheckStopTrigger);
                // If not empty and exists, check if activation is not always false
                inactive = !empty && !missing && IsTriggerInactive(GlobalSignalCheckStopTrigger);
                // If not empty, exists and activation is not always false, check if the logics are valid
                invalid = !empty && !missing && !inactive && IsTriggerInvalid(GlobalSignalCheckStopTrigger);
            }
            result |= ManageWarningStatus(UniqueStatusId.WarningSignalCheckStopTriggerEmpty,
                string.Format(Configuration.Properties.Resources.WarningTriggerEmpty, Configuration.Properties.Resources.StopTrigger),
                empty);
            result |= ManageWarningStatus(UniqueStatusId.WarningSignalCheckStopTriggerMissing,
                string.Format(Configuration.Properties.Resources.WarningTriggerMissing, GlobalSignalCheckStopTrigger),
                missing);
            result |= ManageWarningStatus(UniqueStatusId.WarningSignalCheckStopTriggerInactive,
                string.Format(Configuration.Properties.Resources.WarningTriggerInactive, GlobalSignalCheckStopTrigger),
                inactive);
            result |= ManageWarningStatus(UniqueStatusId.WarningSignalCheckStopTriggerInvalid,
                string.Format(Configuration.Properties.Resources.WarningTriggerInvalid, GlobalSignalCheckStopTrigger),
                invalid);

            return result;
        }

        /// <summary>
        /// Check trigger configuration for bus check
        /// </summary>
        private ConfigurationState CheckBusCheckTriggerConfiguration()
        {
            // Same structure as the signal check, driven by the global bus check settings.
            var result = ConfigurationState.Ok;
            var startCheck = false;
            var stopCheck = false;

            // We will look for triggers if global check is enabled, and not constant acquisition mode.
            if (UseGlobalBusCheck)
            {
                // There is no Global case here either, so a Global value leaves both flags false.
                switch (GlobalBusCheckMode)
                {
                    case TriggerConfigMode.ContinuousAcquisition:
                        break;

                    case TriggerConfigMode.StartAndStopTrigger:
                        startCheck = true;
                        stopCheck = true;
                        break;

                    case TriggerConfigMode.StartIsInvertedStop:
                        startCheck = true;
                        break;
                }
            }

            // Reset variables for start trigger error checking
            var empty = false;
            var missing = false;
            var inactive = false;
            var invalid = false;

            // Same chain as for the signal check: at most one of the four warnings per trigger.
            if (startCheck)
            {
                // Check for empty strings
                empty = IsTriggerEmpty(GlobalBusCheckStartTrigger);
                // If not empty, check if trigger exists
                missing = (!empty) && IsTriggerMissing(GlobalBusCheckStartTrigger);
                // If not empty and exists, check if activation is not always false
                inactive = !empty && !missing && IsTriggerInactive(GlobalBusCheckStartTrigger);
                // If not empty, exists and activation is not always false, check if the logics are valid
                invalid = !empty && !missing && !inactive && IsTriggerInvalid(GlobalBusCheckStartTrigger);
            }

            // These are the same bus check status ids that TriggerConfigForConnectorBus uses for
            // its own bus check.
            result |= ManageWarningStatus(UniqueStatusId.WarningBusCheckStartTriggerEmpty,
                string.Format(Configuration.Properties.Resources.WarningTriggerEmpty, Configuration.Properties.Resources.StartTrigger),
                empty);
            result |= ManageWarningStatus(UniqueStatusId.WarningBusCheckStartTriggerMissing,
                string.Format(Configuration.Properties.Resources.WarningTriggerMissing, GlobalBusCheckStartTrigger),
                missing);
            result |= ManageWarningStatus(UniqueStatusId.WarningBusCheckStartTriggerInactive,
                string.Format(Configuration.Properties.Resources.WarningTriggerInactive, GlobalBusCheckStartTrigger),
                inactive);
            result |= ManageWarningStatus(UniqueStatusId.WarningBusCheckStartTriggerInvalid,
                string.Format(Configuration.Properties.Resources.WarningTriggerInvalid, GlobalBusCheckStartTrigger),
                invalid);

            // Reset variables for stop trigger error checking
            empty = false;
            missing = false;
            inactive = false;
            invalid = false;

            // The reset above keeps the start results from being reported under the stop ids when
            // stopCheck is false.
            if (stopCheck)
            {
                // Check for empty strings
                empty = IsTriggerEmpty(GlobalBusCheckStopTrigger);
                // If not empty, check if trigger exists
                missing = (!empty) && IsTriggerMissing(GlobalBusCheckStopTrigger);
                // If not empty and exists, check if activation is not always false
                inactive = !empty && !missing && IsTriggerInactive(GlobalBusCheckStopTrigger);
                // If not empty, exists and activation is not always false, check if the logics are valid
                invalid = !empty && !missing && !inactive && IsTriggerInvalid(GlobalBusCheckStopTrigger);
            }
            result |= ManageWarningStatus(UniqueStatusId.WarningBusCheckStopTriggerEmpty,
                string.Format(Configuration.Properties.Resources.WarningTriggerEmpty, Configuration.Properties.Resources.StopTrigger),
                empty);
            result |= ManageWarningStatus(UniqueStatusId.WarningBusCheckStopTriggerMissing,
                string.Format(Configuration.Properties.Resources.WarningTriggerMissing, GlobalBusCheckStopTrigger),
                missing);
            result |= ManageWarningStatus(UniqueStatusId.WarningBusCheckStopTriggerInactive,
                string.Format(Configuration.Properties.Resources.WarningTriggerInactive, GlobalBusCheckStopTrigger),
                inactive);
            result |= ManageWarningStatus(UniqueStatusId.WarningBusCheckStopTriggerInvalid,
                string.Format(Configuration.Properties.Resources.WarningTriggerInvalid, GlobalBusCheckStopTrigger),
                invalid);

            return result;
        }

        /// <summary>
        /// Called when the name of a trigger has been changed to update all trigger references.
        /// </summary>
        /// <param name="referenceChangedEventArgs">Event arguments</param>
        public void TriggerOnReferenceChanged(ReferenceChangedEventArgs referenceChangedEventArgs)
        {
            // The comparison is ordinal, so only an exact, case-sensitive match is renamed. The
            // four ifs are independent, so a trigger used in several places is renamed in all of
            // them.
            if (string.CompareOrdinal(GlobalSignalCheckStartTrigger, referenceChangedEventArgs.OldName) == 0)
            {
                GlobalSignalCheckStartTrigger = referenceChangedEventArgs.NewName;
            }
            if (string.CompareOrdinal(GlobalSignalCheckStopTrigger, referenceChangedEventArgs.OldName) == 0)
            {
                GlobalSignalCheckStopTrigger = referenceChangedEventArgs.NewName;
            }
            if (string.CompareOrdinal(GlobalBusCheckStartTrigger, referenceChangedEventArgs.OldName) == 0)
            {
                GlobalBusCheckStartTrigger = referenceChangedEventArgs.NewName;
            }
            if (string.CompareOrdinal(GlobalBusCheckStopTrigger, referenceChangedEventArgs.OldName) == 0)
            {
                GlobalBusCheckStopTrigger = referenceChangedEventArgs.NewName;
            }
        }

        /// <summary>
        /// Returns a list containing the trigger names this object references.
        /// </summary>
        public System.Collections.Generic.List<string> ReferencedTriggerNames()
        {
            // Names are listed regardless of the active flags and modes, in the order signal
            // start, signal stop, bus start, bus stop. Null or empty names are skipped and
            // duplicates are kept.
            var result = new System.Collections.Generic.List<string>();
            var startTrigger = GlobalSignalCheckStartTrigger;
            if (!string.IsNullOrEmpty(startTrigger))
            {
                result.Add(startTrigger);
            }
            var stopTrigger = GlobalSignalCheckStopTrigger;
            if (!string.IsNullOrEmpty(stopTrigger))
            {
                result.Add(stopTrigger);
            }
            var startTriggerBusCheck = GlobalBusCheckStartTrigger;
            if (!string.IsNullOrEmpty(startTriggerBusCheck))
            {
                result.Add(startTriggerBusCheck);
            }
            var stopTriggerBusCheck = GlobalBusCheckStopTrigger;
            if (!string.IsNullOrEmpty(stopTriggerBusCheck))
            {
                result.Add(stopTriggerBusCheck);
            }
            return result;
        }

        /// <summary>
        /// Gets or sets the global signal check settings
        /// </summary>
        public bool UseGlobalSignalCheck
        {
            get
            {
                if (_paramSignalCheckActive == null)
                {
                    return false;
                }
                // The stored value must be a boxed bool, or the cast throws InvalidCastException.
                return (bool)MalNode.ReadParameterValue(_paramSignalCheckActive, false);
            }
            set
            {
                if (_paramSignalCheckActive == null)
                {
                    return;
                }
                MalNode.SetParameter(_paramSignalCheckActive, value);
            }
        }

        /// <summary>
        /// Gets or sets the global signal check mode.
        /// </summary>
        public TriggerConfigMode GlobalSignalCheckMode
        {
            get
            {
                if (_paramSignalCheckMode == null)
                {
                    return TriggerConfigMode.ContinuousAcquisition;
                }
                // 0 is passed as the default here, not -1 as for the connector bus mode. The value
                // is cast to the mode without a range check.
                return (TriggerConfigMode)(int)MalNode.ReadParameterValue(_paramSignalCheckMode, 0);
            }
            set
            {
                if (_paramSignalCheckMode == null)
                {
                    return;
                }
                // Stored as int so the (int) unboxing in the getter succeeds.
                MalNode.SetParameter(_paramSignalCheckMode, (int)value);
            }
        }

        /// <summary>
        /// Gets or sets the global signal check start trigger
        /// </summary>
        public string GlobalSignalCheckStartTrigger
        {
            get
            {
                if (_paramSignalCheckStarttrigger == null)
                {
                    return null;
                }
                // string.Empty is passed as the default, and ToString turns the stored value into
                // the trigger name.
                return MalNode.ReadParameterValue(_paramSignalCheckStarttrigger, string.Empty).ToString();
            }
            set
            {
                if (_paramSignalCheckStarttrigger == null)
                {
                    return;
                }
                MalNode.SetParameter(_paramSignalCheckStarttrigger, value);
            }
        }

        /// <summary>
        /// Gets or sets the global signal check stop trigger
        /// </summary>
        public string GlobalSignalCheckStopTrigger
        {
            get
            {
                if (_paramSignalCheckStoptrigger == null)
                {
                    return null;
                }
                return MalNode.ReadParameterValue(_paramSignalCheckStoptrigger, string.Empty).ToString();
            }
            set
            {
                if (_paramSignalCheckStoptrigger == null)
                {
                    return;
                }
                MalNode.SetParameter(_paramSignalCheckStoptrigger, value);
            }
        }

        /// <summary>
        /// Gets or sets the global signal check timeout
        /// </summary>
        public double GlobalSignalCheckTimeout
        {
            get
            {
                if (_paramSignalCheckTimeout == null)
                {
                    return 30d;
                }
                // 30 is passed as the default. The stored value must be a boxed double for the
                // cast to succeed.
                return (double)MalNode.ReadParameterValue(_paramSignalCheckTimeout, 30d);
            }
            set
            {
                if (_paramSignalCheckTimeout == null)
                {
                    return;
                }
                MalNode.SetParameter(_paramSignalCheckTimeout, value);
            }
        }

        /// <summary>
        /// Gets or sets the global bus check settings
        /// </summary>
        public bool UseGlobalBusCheck
        {
            get
            {
                if (_paramBusCheckActive == null)
                {
                    return false;
                }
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
        /// Gets or sets the global bus check mode.
        /// </summary>
        public TriggerConfigMode GlobalBusCheckMode
        {
            get
            {
                if (_paramBusCheckMode == null)
                {
                    return TriggerConfigMode.ContinuousAcquisition;
                }
                // 0 is passed as the default. The stored value must be a boxed int, which the
                // setter below ensures.
                return (TriggerConfigMode)(int)MalNode.ReadParameterValue(_paramBusCheckMode, 0);
            }
            set
            {
                if (_paramBusCheckMode == null)
                {
                    return;
                }
                MalNode.SetParameter(_paramBusCheckMode, (int)value);
            }
        }

        /// <summary>
        /// Gets or sets the global bus check start trigger
        /// </summary>
        public string GlobalBusCheckStartTrigger
        {
            get
            {
                if (_paramBusCheckStarttrigger == null)
                {
                    return null;
                }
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
        /// Gets or sets the global bus check stop trigger
        /// </summary>
        public string GlobalBusCheckStopTrigger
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
        /// Gets or sets the global bus check timeout
        /// </summary>
        public double GlobalBusCheckTimeout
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
        /// Exports the global signal check settings
        /// </summary>
        public string DoExportSignalCheckSettings(DatalogConfigurationWriter iw)
        {
            // When the global signal check is off, nothing is written, not even the signalcheck
            // element.
            if (!UseGlobalSignalCheck)
            {
                return string.Empty;
            }

            // The returned string is always empty; all output goes through iw.
            iw.WriteOpenTag("signalcheck");

            // Modes not listed, including ContinuousAcquisition, write no trigger names.
            switch (GlobalSignalCheckMode)
            {
                case TriggerConfigMode.StartAndStopTrigger:
                    iw.WriteParameter("start", GlobalSignalCheckStartTrigger, DatalogParameterType.String);
                    iw.WriteParameter("stop", GlobalSignalCheckStopTrigger, DatalogParameterType.String);
                    break;

                case TriggerConfigMode.StartIsInvertedStop:
                    iw.WriteParameter("start", GlobalSignalCheckStartTrigger, DatalogParameterType.String);
                    break;
            }

            // The timeout is written for every mode, after the trigger names. For example,
            // ContinuousAcquisition yields a signalcheck element holding only the timeout.
            iw.WriteParameter("timeout", GlobalSignalCheckTimeout, DatalogParameterType.Milliseconds);
            iw.WriteCloseTag("signalcheck");

            return string.Empty;
        }

        /// <summary>
        /// Exports the global bus check settings
        /// </summary>
        public string DoExportBusCheckSettings(DatalogConfigurationWriter iw)
        {
            // When the global bus check is off, nothing is written, not even the buscheck element.
            if (!UseGlobalBusCheck)
            {
                return string.Empty;
            }

            iw.WriteOpenTag("buscheck");

            switch (GlobalBusCheckMode)
            {
                case TriggerConfigMode.StartAndStopTrigger:
                    iw.WriteParameter("start", GlobalBusCheckStartTrigger, DatalogParameterType.String);
                    iw.WriteParameter("stop", GlobalBusCheckStopTrigger, DatalogParameterType.String);
                    break;

                case TriggerConfigMode.StartIsInvertedStop:
                    iw.WriteParameter("start", GlobalBusCheckStartTrigger, DatalogParameterType.String);
                    break;
            }

            // Unlike the connector bus export, the timeout is written for every mode, after the
            // trigger names.
            iw.WriteParameter("timeout", GlobalBusCheckTimeout, DatalogParameterType.Milliseconds);
            iw.WriteCloseTag("buscheck");

            return string.Empty;
        }

        /// <summary>
        /// Shows the trigger selection dialog.
        /// </summary>
        /// <param name="nodes">Nodes</param>
        [ExcludeFromCodeCoverage]
        public void ShowSignalCheckStartTriggerSelection(IMalNode[] nodes)
        {
            // The parameter name is passed, not its current value.
            ShowTriggerSelection(nodes, _paramSignalCheckStarttrigger, SelectionOptions, null);
        }

        /// <summary>
        /// Shows the trigger selection dialog.
        /// </summary>
        /// <param name="nodes">Nodes</param>
        [ExcludeFromCodeCoverage]
        public void ShowSignalCheckStopTriggerSelection(IMalNode[] nodes)
        {
            ShowTriggerSelection(nodes, _paramSignalCheckStoptrigger, SelectionOptions, null);
        }

        /// <summary>
        /// Shows the trigger selection dialog.
        /// </summary>
        /// <param name="nodes">Nodes</param>
        [ExcludeFromCodeCoverage]
        public void ShowBusCheckStartTriggerSelection(IMalNode[] nodes)
        {
            ShowTriggerSelection(nodes, _paramBusCheckStarttrigger, SelectionOptions, null);
        }

        /// <summary>
        /// Shows the trigger selection dialog.
        /// </summary>
        /// <param name="nodes">Nodes</param>
        [ExcludeFromCodeCoverage]
        public void ShowBusCheckStopTriggerSelection(IMalNode[] nodes)
        {
            ShowTriggerSelection(nodes, _paramBusCheckStoptrigger, SelectionOptions, null);
        }
    }
}
