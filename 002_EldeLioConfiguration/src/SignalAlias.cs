/*
 * Alias of a source signal that can override some of the source's settings. Persistence, timeout
 * and special task each have an Active flag, and while that flag is off the getters fall back to
 * the source channel's values. A separate persistenceHandler parameter mirrors the effective
 * persistence; it is refreshed on creation, on load, when PersistenceActive changes and whenever
 * SignalNumber is read. At export, TransferParameters copies the source values that are not
 * overridden onto the alias node, and then the source's exporter writes the output using this
 * node. CheckConfiguration combines the source's own check, ancestor activity, special task
 * uniqueness and persistence checks.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Acquisition.MalApiEx;
using CALVETIX.IPEmotion.Acquisition.Model.Extensions;

namespace EldeLio {
    public class SignalAlias : SignalNamespace {

        private bool _persistenceInitialized;

        /// <summary>
        /// The alias takes its source's namespace path; a source that is not a SignalNamespace
        /// yields empty text.
        /// </summary>
        public override string NamespacePath => SourceChannelExtension is SignalNamespace ? ((SignalNamespace)SourceChannelExtension).NamespacePath : string.Empty;

        public override void InitAfterUserCreate() {
            // When the alias overrides persistence, its own value feeds the handler. Otherwise the
            // source's value is copied, but only if the source has a persistence parameter; if it
            // has none, the handler is left untouched.
            if (PersistenceActive) {
                MalNode.WriteParameterValue("persistenceHandler", (byte)MalNode.ReadParameterValue("persistence", (byte)0));
                return;
            }
            if (SourceChannelNode != null && SourceChannelNode.HasParameterValue("persistence")) {
                MalNode.WriteParameterValue("persistenceHandler", (byte)SourceChannelNode.ReadParameterValue("persistence", 0));
            }
        }

        /// <summary>
        /// Same persistenceHandler setup as after creation, so loaded aliases and new aliases start
        /// from the same state.
        /// </summary>
        public override void InitAfterLoad() {
            if (PersistenceActive) {
                MalNode.WriteParameterValue("persistenceHandler", (byte)MalNode.ReadParameterValue("persistence", (byte)0));
                return;
            }
            if (SourceChannelNode != null && SourceChannelNode.HasParameterValue("persistence")) {
                MalNode.WriteParameterValue("persistenceHandler", (byte)SourceChannelNode.ReadParameterValue("persistence", 0));
            }
        }

        /// <summary>
        /// Special task support needs three things: a source extension, support from that source,
        /// and the alias's own SpecialActive flag.
        /// </summary>
        public override bool SupportsSpecialTask => SourceChannelExtension != null && SourceChannelExtension.SupportsSpecialTask && SpecialActive;

        /// <summary>
        /// Null when the node is not an IMalChannelAlias or has no source.
        /// </summary>
        public IMalNode SourceChannelNode => (MalNode as IMalChannelAlias)?.SourceChannel;

        public Signal SourceChannelExtension => SourceChannelNode?.Extension as Signal;

        public string SourceChannelName => SourceChannelNode != null ? SourceChannelNode.Name : string.Empty;
        
        public bool SignalNumberActive {
            get { return (bool)MalNode.ReadParameterValue("signalNumberActive", false); }
            set { MalNode.WriteParameterValue("signalNumberActive", value); }
        }

        public string SignalNumber {
            get {
                // Reading the number also refreshes persistenceHandler from the source when
                // persistence is not overridden. The number itself is empty unless
                // SignalNumberActive is set.
                TransferPersistence();
                return SignalNumberActive ? (MalNode.ReadParameterValue("signalnumber", string.Empty)).ToString() : string.Empty;
            }
            set {
                // Writes are dropped while SignalNumberActive is false, so the flag has to be set
                // first.
                if (SignalNumberActive) {
                    MalNode.WriteParameterValue("signalnumber", value);
                }
            }
        }

        public bool PersistenceActive {
            get { return (bool)MalNode.ReadParameterValue("persistenceActive", false); }
            set { MalNode.SetParameter("persistenceActive", value); }
        }

        /// <summary>
        /// Persistence can be offered only when the source node exists and has a persistence
        /// parameter.
        /// </summary>
        public bool PersistenceAvailable {
            get {
                if (SourceChannelNode != null && SourceChannelNode.HasParameterValue("persistence")) {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Precedence: with no source persistence the result is none, even if the alias overrides.
        /// Otherwise, when overriding, the alias's stored byte wins; failing that, the source's
        /// byte is used.
        /// </summary>
        public Signal.PersistenceTypes PersistenceValue {
            get {
                if (!PersistenceAvailable) {
                    return Signal.PersistenceTypes.none;
                }
                if (PersistenceActive) {
                    return (Signal.PersistenceTypes)(byte)MalNode.ReadParameterValue("persistence", Signal.PersistenceTypes.none);
                }
                if (SourceChannelNode  != null) {
                    return (Signal.PersistenceTypes)(byte)SourceChannelNode.ReadParameterValue("persistence", Signal.PersistenceTypes.none);
                }
                return Signal.PersistenceTypes.none;
            }
            // Writes take effect only while the alias overrides persistence.
            set {
                if (PersistenceActive) {
                    MalNode.WriteParameterValue("persistence", (byte)value);
                }
            }
        }

        /// <summary>
        /// A dataset name is returned only when the effective persistence is dataset. It comes from
        /// the alias when overriding and from the source otherwise.
        /// </summary>
        public string PersistenceDataset {
            get {
                if (PersistenceValue == Signal.PersistenceTypes.dataset) {
                    if (PersistenceActive) {
                        return MalNode.ReadParameterValue("persistence_dataset", string.Empty).ToString();
                    }
                    if (SourceChannelNode != null) {
                        return SourceChannelNode.ReadParameterValue("persistence_dataset", string.Empty).ToString();
                    }
                }
                return string.Empty;
            }
            set {
                if (PersistenceActive) {
                    MalNode.WriteParameterValue("persistence_dataset", value);
                }
            }
        }

        public bool TimeoutActive {
            get { return (bool)MalNode.ReadParameterValue("timeoutActive", false); }
            set { MalNode.WriteParameterValue("timeoutActive", value); }
        }

        public bool TimeoutAvailable => SourceChannelExtension != null && SourceChannelExtension.SupportsTimeout();

        /// <summary>
        /// Hides the base Timeout. When overriding it returns the alias's own value; otherwise it
        /// returns the source's timeout if the source supports one, and empty text if not. Writes
        /// are dropped unless TimeoutActive is set.
        /// </summary>
        public new string Timeout {
            get {
                if (TimeoutActive) {
                    return base.Timeout;
                }
                if (SourceChannelExtension != null && SourceChannelExtension.SupportsTimeout()) {
                    return ((SignalNamespace)SourceChannelExtension).Timeout;
                }
                return string.Empty;
            }
            set {
                if (TimeoutActive) {
                    base.Timeout = value;
                }
            }
        }

        public bool SpecialActive {
            get { return (bool)MalNode.ReadParameterValue("specialActive", false); }
            set { MalNode.WriteParameterValue("specialActive", value); }
        }

        /// <summary>
        /// Offered whenever the source supports a special task, regardless of SpecialActive, unlike
        /// SupportsSpecialTask.
        /// </summary>
        public bool SpecialAvailable => SourceChannelExtension != null && SourceChannelExtension.SupportsSpecialTask;

        /// <summary>
        /// Empty unless SpecialActive; writes are ignored while it is off.
        /// </summary>
        public string SpecialValue {
            get { return SpecialActive ? (MalNode.ReadParameterValue("special", string.Empty)).ToString() : string.Empty; }
            set { if (SpecialActive) { MalNode.WriteParameterValue("special", value); } }
        }

        public bool SpecialTaskParameterEditableAlias => SourceChannelExtension != null && SourceChannelExtension.SpecialTaskParameterEditable;

        /// <summary>
        /// Receives the new PersistenceActive value. True feeds the handler from the alias's own
        /// persistence, false from the source's, so the handler keeps tracking the effective value.
        /// </summary>
        public void NotificationPersistanceActive(bool newValue) {
            if (newValue) {
                MalNode.WriteParameterValue("persistenceHandler", (byte)MalNode.ReadParameterValue("persistence", (byte)0));
                return;
            }
            if (SourceChannelNode  != null) {
                MalNode.WriteParameterValue("persistenceHandler", (byte)SourceChannelNode.ReadParameterValue("persistence", (byte)0));
            }
        }

        /// <summary>
        /// Reverse direction: a handler change reaches the alias's persistence only while
        /// overriding, so an inherited value cannot be changed through the handler.
        /// </summary>
        public void NotificationPersistenceHandler(byte newValue) {
            if (PersistenceActive) {
                MalNode.WriteParameterValue("persistence", newValue);
            }
        }

        /// <summary>
        /// Touches only the handler, unlike TransferParameters, which also writes persistence and
        /// the dataset.
        /// </summary>
        private void TransferPersistence() {
            if (SourceChannelNode != null && !PersistenceActive && PersistenceAvailable) {
                MalNode.WriteParameterValue("persistenceHandler", (byte)SourceChannelNode.ReadParameterValue("persistence", Signal.PersistenceTypes.none));
            }
        }

        /// <summary>
        /// Runs before export so the alias node carries the source's persistence, dataset and
        /// timeout whenever it does not override them.
        /// </summary>
        private void TransferParameters() {
            if (SourceChannelNode == null) {
                return;
            }

            if (!PersistenceActive && PersistenceAvailable) {
                MalNode.WriteParameterValue("persistence_dataset", ((SourceChannelNode.ReadParameterValue("persistence_dataset", string.Empty)).ToString()));
                MalNode.WriteParameterValue("persistence", (byte)SourceChannelNode.ReadParameterValue("persistence", Signal.PersistenceTypes.none));
            }

            if (!TimeoutActive && TimeoutAvailable) {
                if (SourceChannelNode.HasParameterValue("timeout")) {
                    // The raw timeout is copied as a double only when the source has that
                    // parameter.
                    MalNode.WriteParameterValue("timeout", (double)SourceChannelNode.ReadParameterValue("timeout", 0));
                }
                Timeout = ((SignalNamespace)SourceChannelExtension).Timeout;
            }
        }

        private ConfigurationState CheckSourceChannelActive() {
            var state = ConfigurationState.Ok;

            // Raises an error when an ancestor of the source channel is inactive; the message
            // includes the source's name.
            bool error = IsAnyAncestorInactive(SourceChannelNode);
            state |= ManageErrorStatus(UniqueStatusId.ErrorSourceChannelNotActive, string.Format(Configuration.Properties.Resources.ErrorSourceChannelNotActive, SourceChannelName), error);

            return state;
        }

        private ConfigurationState CheckSourceChannelConfiguration() {
            // An active source delegates to its own check, so source problems appear on the alias.
            // A missing or inactive source, or one without a Signal extension, yields Ok plus
            // Warning.
            return ConfigurationState.Ok | ((SourceChannelNode != null && SourceChannelNode.Active && SourceChannelExtension != null) ? SourceChannelExtension.CheckConfiguration() : (ConfigurationState.Ok | ConfigurationState.Warning));
        }

        public override ConfigurationState CheckConfiguration() {

            var state = ConfigurationState.Ok;
            state |= CheckSourceChannelConfiguration();
            state |= CheckSourceChannelActive();
            // Uniqueness and persistence are checked only for settings the alias overrides;
            // inherited ones are covered by the delegated source check above.
            if (SpecialActive) {
                state |= CheckSpecialTaskUnique();
            }
            if (PersistenceActive) {
                state |= Signal.CheckPersistence(MalNode);
            }
            return state;
        }

        /// <summary>
        /// Parameters are transferred before CanExport, so even an alias that does not export is
        /// synced. The actual writing is done by the source's exporter with this node and is
        /// skipped when the source cannot export. Both paths return empty text.
        /// </summary>
        public override string DoExport(DatalogConfigurationWriter iw) {
            TransferParameters();
            if (!CanExport()) {
                return string.Empty;
            }
            if (SourceChannelExtension != null && SourceChannelExtension.CanExport()) {
                SourceChannelExtension.DoExport(iw, MalNode);
            }
            return string.Empty;
        }
    }
}
