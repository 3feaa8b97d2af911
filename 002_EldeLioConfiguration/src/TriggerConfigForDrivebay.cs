/*
 * Holds two unmount trigger references, A and B, for a drive bay. Each reference is stored as a
 * named parameter on the owning MalNode rather than in a field. Validation walks each reference
 * through empty, missing, inactive and invalid checks and folds the warning states into one
 * ConfigurationState. Rename events, the referenced-name list and the datalog export all go
 * through the UnmountTriggerA and UnmountTriggerB properties, so they read the node's current
 * values. The selection dialogs are given the parameter names held in the two readonly fields.
 */
using System.Diagnostics.CodeAnalysis;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class TriggerConfigForDrivebay : LoggerObject, ITriggerConfiguration
    {
        /// <summary>
        /// Names of the MalNode parameters that hold the trigger references. A null name makes the
        /// matching property return null and ignore writes.
        /// </summary>
        private readonly string _paramUnmountTriggerA;
        private readonly string _paramUnmountTriggerB;


        protected TriggerConfigForDrivebay(
            string paramUnmountTriggerA = "unmount_trigger_a",
            string paramUnmountTriggerB = "unmount_trigger_b",
            TriggerSelectionOptions selectionOptions = TriggerSelectionOptions.Selectable)
        {
            _paramUnmountTriggerA = paramUnmountTriggerA;
            _paramUnmountTriggerB = paramUnmountTriggerB;
            SelectionOptions = selectionOptions;
        }

        public TriggerSelectionOptions SelectionOptions { get; private set; }

        /// <summary>
        /// The flag argument is not read here, so both channels are checked on every call. An empty
        /// channel raises no warning at all, because no empty-trigger status is managed in this
        /// method.
        /// </summary>
        protected ConfigurationState CheckTriggerConfiguration(bool isTriggerConfigEnabled)
        {
            var result = ConfigurationState.Ok;

            // Unmount trigger channel A
            var triggerEmpty = IsTriggerEmpty(UnmountTriggerA);
            // The checks are chained so each runs only when the earlier ones failed, which leaves
            // at most one of missing, inactive or invalid true per channel. Example: a non-empty
            // name for which IsTriggerMissing returns true gives missing true, and
            // IsTriggerInactive and IsTriggerInvalid are never called.
            var triggerMissing = !triggerEmpty && IsTriggerMissing(UnmountTriggerA);
            var triggerInactive = !triggerEmpty && !triggerMissing && IsTriggerInactive(UnmountTriggerA);
            var triggerInvalid = !triggerEmpty && !triggerMissing && !triggerInactive && IsTriggerInvalid(UnmountTriggerA);

            // Channel A reports under the start-trigger status ids and channel B under the
            // stop-trigger ids. Each ManageWarningStatus result is OR'ed into result, so a warning
            // from either channel shows in the combined state.
            result |= ManageWarningStatus(UniqueStatusId.WarningStartTriggerMissing,
                string.Format(Configuration.Properties.Resources.WarningTriggerMissing, UnmountTriggerA), triggerMissing);
            result |= ManageWarningStatus(UniqueStatusId.WarningStartTriggerInactive,
                string.Format(Configuration.Properties.Resources.WarningTriggerInactive, UnmountTriggerA), triggerInactive);
            result |= ManageWarningStatus(UniqueStatusId.WarningStartTriggerInvalid,
                string.Format(Configuration.Properties.Resources.WarningTriggerInvalid, UnmountTriggerA), triggerInvalid);

            // Unmount trigger channel B
            triggerEmpty = IsTriggerEmpty(UnmountTriggerB);
            triggerMissing = !triggerEmpty && IsTriggerMissing(UnmountTriggerB);
            triggerInactive = !triggerEmpty && !triggerMissing && IsTriggerInactive(UnmountTriggerB);
            triggerInvalid = !triggerEmpty && !triggerMissing && !triggerInactive && IsTriggerInvalid(UnmountTriggerB);

            result |= ManageWarningStatus(UniqueStatusId.WarningStopTriggerMissing,
                string.Format(Configuration.Properties.Resources.WarningTriggerMissing, UnmountTriggerB), triggerMissing);
            result |= ManageWarningStatus(UniqueStatusId.WarningStopTriggerInactive,
                string.Format(Configuration.Properties.Resources.WarningTriggerInactive, UnmountTriggerB), triggerInactive);
            result |= ManageWarningStatus(UniqueStatusId.WarningStopTriggerInvalid,
                string.Format(Configuration.Properties.Resources.WarningTriggerInvalid, UnmountTriggerB), triggerInvalid);

            return result;
        }

        public virtual ConfigurationState CheckTriggerConfiguration()
        {
            return CheckTriggerConfiguration(true);
        }

        /// <summary>
        /// The comparison is ordinal and case-sensitive. If both channels hold the old name, both
        /// are renamed.
        /// </summary>
        public virtual void TriggerOnReferenceChanged(ReferenceChangedEventArgs referenceChangedEventArgs)
        {
            if (string.CompareOrdinal(UnmountTriggerA, referenceChangedEventArgs.OldName) == 0)
            {
                UnmountTriggerA = referenceChangedEventArgs.NewName;
            }
            if (string.CompareOrdinal(UnmountTriggerB, referenceChangedEventArgs.OldName) == 0)
            {
                UnmountTriggerB = referenceChangedEventArgs.NewName;
            }
        }

        /// <summary>
        /// Null or empty references are left out, so the list has zero, one or two entries, with A
        /// before B. A name used by both channels appears twice.
        /// </summary>
        public System.Collections.Generic.List<string> ReferencedTriggerNames()
        {
            var result = new System.Collections.Generic.List<string>();
            var unmountTriggerAName = UnmountTriggerA;
            if (!string.IsNullOrEmpty(unmountTriggerAName))
            {
                result.Add(unmountTriggerAName);
            }
            var unmountTriggerBName = UnmountTriggerB;
            if (!string.IsNullOrEmpty(unmountTriggerBName))
            {
                result.Add(unmountTriggerBName);
            }
            return result;
        }
        #region config by reference / custom influence

        public string UnmountTriggerA
        {
            // Reads through the MalNode on each access, with an empty string as the default for an
            // unset parameter.
            get => _paramUnmountTriggerA == null ? null : MalNode.ReadParameterValue(_paramUnmountTriggerA, string.Empty).ToString();
            set
            {
                if (_paramUnmountTriggerA == null) { return; }
                MalNode.SetParameter(_paramUnmountTriggerA, value);
            }
        }
        public string UnmountTriggerB
        {
            get => _paramUnmountTriggerB == null ? null : MalNode.ReadParameterValue(_paramUnmountTriggerB, string.Empty).ToString();
            set
            {
                if (_paramUnmountTriggerB == null) { return; }
                MalNode.SetParameter(_paramUnmountTriggerB, value);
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
            // The datalog key depends on the logger system type: the two listed type names get
            // numbered keys, and every other system gets left/right keys.
            iw.WriteParameter((MalNode.MalSystem.TypeName == "SystemLoggerBarros" ||
                               MalNode.MalSystem.TypeName == "SystemLoggerBarros20")
                ? "unmount_trigger_1"
                : "unmount_trigger_left", UnmountTriggerA,  DatalogParameterType.String);

            iw.WriteParameter((MalNode.MalSystem.TypeName == "SystemLoggerBarros" ||
                               MalNode.MalSystem.TypeName == "SystemLoggerBarros20")
                ? "unmount_trigger_2"
                : "unmount_trigger_right", UnmountTriggerB, DatalogParameterType.String);

            // Always returns an empty string, so no comment is added.
            return string.Empty;
        }

        #region selection dialog

        [ExcludeFromCodeCoverage]
        public void ShowUnmountTriggerASelection(IMalNode[] nodes)
        {
            // Always opens the dialog with TriggerSelectionOptions.Selectable, independent of the
            // SelectionOptions property.
            ShowTriggerSelection(nodes, _paramUnmountTriggerA, TriggerSelectionOptions.Selectable, null);
        }

        [ExcludeFromCodeCoverage]
        public void ShowUnmountTriggerBSelection(IMalNode[] nodes)
        {
            ShowTriggerSelection(nodes, _paramUnmountTriggerB, TriggerSelectionOptions.Selectable, null);
        }
        #endregion
    }
}
