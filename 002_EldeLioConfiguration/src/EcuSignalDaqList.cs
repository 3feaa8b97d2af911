namespace EldeLio
{
    using System;
    using CALVETIX.IPEmotion.Acquisition.MalApi;
    using CALVETIX.Shared.Types;
    using EldeLio.Configuration.Properties;

    /// <summary>
    ///  Derived from TriggerConfigForSignal.
    /// </summary>
    public class EcuSignalDaqList : TriggerConfigForSignal, ITriggerConfiguration, ISignalCheckConfiguration
    {
        /// <summary>
        /// On referenced MalNode value changed.
        /// </summary>
        /// <param name="referenceChangedEventArgs">The referenced malnode values changed event args.</param>
        public override void TriggerOnReferenceChanged(ReferenceChangedEventArgs referenceChangedEventArgs)
        {
            // Reference changes reach the trigger logic only for signals in a polling list. Other
            // signals ignore them.
            if (!IsPollingSignal)
            {
                return;
            }

            base.TriggerOnReferenceChanged(referenceChangedEventArgs);
        }

        /// <summary>
        /// Gets the namespace path..
        /// </summary>
        /// <value>The namespace path.</value>
        public override string NamespacePath
        {
            get
            {
                if (!this.Option_UseNamespace)
                {
                    return string.Empty;
                }

                var ecu = this.GetAncestorWithExtensionType(typeof(Ecu));

                if (null == ecu)
                {
                    return string.Empty;
                }

                var connector = this.GetAncestorWithExtensionType(typeof(Connector));
                // With the combined namespace and a connector ancestor, the result looks like
                // 'CAN1'::'Ecu1'; otherwise it is just 'Ecu1'. Signals without an ECU ancestor get
                // an empty path.
                if (this.CombinedExtendedConnectorNamespace(this.MalNode) && connector != null)
                {
                    return string.Format("'{0}'::'{1}'", connector.Name, ecu.Name);
                }

                return string.Format("'{0}'", ecu.Name);
            }
        }

        /// <summary>
        /// Check the scaling mode.
        /// </summary>
        /// <returns>The ConfigurationState.</returns>
        public override ConfigurationState CheckScalingMode()
        {
            var configurationState = ConfigurationState.Ok;

            // A verbal table only adds an information status and does not count as an error.
            if (((IMalChannel)MalNode).TransformationMode == TransformationMode.VerbalTable)
            {
                this.MalNode.AddStatusInformation(Resources.InformationVTabNotSupported);
            }

            // The grandparent is expected to be the protocol station. If it is not one, the
            // scaling check reports no error.
            var ecuProtocolStationBase = MalNode.ParentMalNode.ParentMalNode.Extension as EcuProtocolStationBase;

            // A null result from Update marks the scaling mode as unsupported.
            var error = ecuProtocolStationBase != null && ecuProtocolStationBase.ComputeMethodsManager.Update((IMalChannel)MalNode) == null;

            return configurationState | this.ManageErrorStatus(UniqueStatusId.ErrorScalingModeNotSupported, Resources.ErrorScalingModeNotSupported, error);
        }

        /// <summary>
        /// Check the configuration.
        /// </summary>
        /// <returns>State of configuration.</returns>
        public override ConfigurationState CheckConfiguration()
        {
            // Every check is OR-ed so each one runs and sets its status.
            return ConfigurationState.Ok | base.CheckConfiguration() | CheckTriggerConfiguration(this.IsPollingSignal) | this.CheckSignalCheckTriggerConfiguration();
        }

        /// <summary>
        /// Returns the byte order as String
        /// </summary>
        /// <param name="byteOrder"></param>
        /// <returns>Byte order</returns>
        public override string GetDatalogByteOrderName(ByteOrder byteOrder)
        {
            switch (byteOrder)
            {
                case ByteOrder.MotorolaMsbFirst:
                case ByteOrder.MotorolaLsbFirst:
                    return "motorola";

                case ByteOrder.IntelMsbFirst:
                    return "intel";

                default:
                    MalNode.AddStatusExclamation(Resources.ByteOrderNotSupported);
                    return string.Empty;
            }
        }

        /// <summary>
        /// Gets a value indicating whether polling signal list.
        /// </summary>
        /// <value>The true if polling list.</value>
        public bool IsPollingSignal
        {
            get
            {
                // The parent node must be a DAQ list, or the cast throws.
                var dimDaqList = (IMalDaqList)this.MalNode.ParentMalNode;
                return dimDaqList.DaqType == IMalDaqList.SpecialDaqListType.Polling;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EcuSignalDaqList"/> class.
        /// </summary>
        public EcuSignalDaqList() : base("triggerMode", "start", "stop", "posttime", TriggerSelectionOptions.Selectable)
        {
        }
    }
}
