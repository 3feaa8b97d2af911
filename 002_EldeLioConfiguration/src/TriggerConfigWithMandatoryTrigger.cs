using System.Diagnostics.CodeAnalysis;
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    /// <summary>
    ///     A configuration object that refers by name to a trigger in the acquisition. A warning is reported if the trigger
    ///     is not set, not found, inactive or invalid.
    /// </summary>
    public class TriggerConfigWithMandatoryTrigger : LoggerObject
    {
        
        /// <summary>
        /// The parameter name may be null, which turns TriggerName into a read-only null that
        /// ignores assignments.
        /// </summary>
        public TriggerConfigWithMandatoryTrigger(
            string paramTriggerName,
            string triggerDescription,
            TriggerSelectionOptions selectionOptions = TriggerSelectionOptions.Selectable)
        {
            _paramTriggerName = paramTriggerName;
            _triggerDescription = triggerDescription;
            SelectionOptions = selectionOptions;
        }

        #region Parameter: TriggerName

        public string TriggerName
        {
            // Without a parameter name the getter yields null and the setter drops the value. An
            // unset parameter reads as an empty string.
            get => _paramTriggerName != null ? MalNode.ReadParameterValue(_paramTriggerName, string.Empty).ToString() : default(string);

            set
            {
                if (_paramTriggerName != null) MalNode.SetParameter(_paramTriggerName, value);
            }
        }

        #endregion

        #region description

        #region references

        private readonly string _paramTriggerName;

        #endregion

        protected string TriggerDescription => _triggerDescription;
        private readonly string _triggerDescription;

        #endregion

        #region trigger selection

        public TriggerSelectionOptions SelectionOptions { get; private set; }

        #endregion

        #region allgemeine funktionen

        /// <summary>
        ///     This method checks the trigger configuration and reports a warning if the trigger is not set, not found,
        ///     inactive or invalid.
        /// </summary>
        protected ConfigurationState CheckTriggerConfiguration(bool isTriggerConfigEnabled)
        {
            ConfigurationState configurationStatus = default(ConfigurationState);

            // The checks run in order: each one only runs when all earlier ones are false, so at
            // most one warning condition is true.
            var isTriggerEmpty = IsTriggerEmpty(TriggerName);
            var isTriggerMissing = !isTriggerEmpty && IsTriggerMissing(TriggerName);
            var isTriggerInactive = !isTriggerEmpty && !isTriggerMissing && IsTriggerInactive(TriggerName);
            var isTriggerInvalid = !isTriggerEmpty && !isTriggerMissing && !isTriggerInactive &&IsTriggerInvalid(TriggerName);
            // All four warnings are always passed, with false for the ones not hit, so each status
            // is updated on every check. The empty warning names the description, as there is no
            // trigger name to show.
            configurationStatus |= ManageWarningStatus(UniqueStatusId.WarningTriggerEmpty,
                                                        string.Format(Resources.WarningTriggerEmpty, TriggerDescription),
                                                        isTriggerEmpty);
            configurationStatus |= ManageWarningStatus(UniqueStatusId.WarningTriggerMissing,
                                                       string.Format(Resources.WarningTriggerMissing, TriggerName),
                                                       isTriggerMissing);
            configurationStatus |= ManageWarningStatus(UniqueStatusId.WarningTriggerInactive,
                                                       string.Format(Resources.WarningTriggerInactive, TriggerName),
                                                       isTriggerInactive);
            configurationStatus |= ManageWarningStatus(UniqueStatusId.WarningTriggerInvalid,
                                                       string.Format(Resources.WarningTriggerInvalid, TriggerName),
                                                       isTriggerInvalid);
            return configurationStatus;
        }

        /// <summary>
        ///     This method checks the trigger configuration and reports a warning if the trigger is not set, not found,
        ///     inactive or invalid.
        /// </summary>
        public virtual ConfigurationState CheckTriggerConfiguration()
        {
            return CheckTriggerConfiguration(isTriggerConfigEnabled: true);
        }



        /// <summary>
        ///     After a node renaming, check if this trigger need attention.
        /// </summary>
        public virtual void TriggerOnReferenceChanged(ReferenceChangedEventArgs referenceChangedEventArgs)
        {
            // Ordinal comparison: only an exact, case-sensitive match with the old name is
            // renamed.
            if (string.CompareOrdinal(TriggerName, referenceChangedEventArgs.OldName) == 0)
            {
                TriggerName = referenceChangedEventArgs.NewName;
            }
        }

        /// <summary>
        ///     Invokes the trigger selection dialog.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public virtual void ShowTriggerSelection(IMalNode[] nodes)
        {
            ShowTriggerSelection(nodes, _paramTriggerName, SelectionOptions, null);
        }

        #endregion
    }

}
