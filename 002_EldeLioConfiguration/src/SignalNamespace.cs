using System;
using System.Collections.Generic;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Acquisition.MalApiEx;
using CALVETIX.Shared.Types;

namespace EldeLio
{
    /// <summary>
    /// Class to generate signal namespace following the given rules
    /// </summary>
    public class SignalNamespace : Signal, INamespace
    {
        /// <summary>
        /// Get the channel namespace. Returns an empty string 
        /// unless overwritten by an inheriting signal class.
        /// </summary>
        public virtual string NamespacePath
        {
            get
            {
                // With this default, NamespaceSignal is just the quoted node name.
                return string.Empty;                
            }
        }

        /// <summary>
        /// Get the namespace: signal namespace the channel namespace and the channel name
        /// </summary>
        public virtual string NamespaceSignal
        {
            get
            {
                string stringNamespace = this.NamespacePath;
                if (!string.IsNullOrEmpty(stringNamespace))
                {
                    stringNamespace += "::";
                }
                // The path is joined to the quoted node name with "::", e.g. path "A::B" and name
                // X give "A::B::'X'", while an empty path gives just "'X'".
                return stringNamespace + "'" + MalNode.Name + "'";
            }
        }

        /// <summary>
        /// Virtual function to check, if generalized timeouts are activated for this datalog configuration.
        /// </summary>
        /// <returns>true, if the MDF4 timeout of a datalog configuration has priority when overwriting the generalized timeout using the description of the channel list.</returns>
        protected virtual bool GeneralTimeoutActivated()
        {
            // Generalized timeouts apply by default unless a derived class overrides this.
            return true;
        }

        /// <summary>
        /// Determine the combined extended connector namespace option. 
        /// E.g. For external PLP, this is determined according to Option_ExtendedPlpNamespace. 
        /// For non external PLPs, it is set true, when at least one of the two extended
        /// namespace options are set and Option_OnlyExtendedPlpNamespace is not set.         
        /// It is determined wether a node axceeds external or internal PLP 
        /// structures and is based on this decission uses the corresponding options.
        /// </summary>
        /// <param name="workMalNode">MalNode to be evaluated.</param>
        /// <returns>Combined extended connector namespace option</returns>
        public bool CombinedExtendedConnectorNamespace(IMalNode workMalNode)
        {
            bool externalPlp = false;

            // Walks up the ancestors, checking the parent extension of each node that has a
            // parent, and stops at the first PlpDevice or at the root.
            while ((workMalNode.ParentMalNode != null) && (externalPlp == false))
            {
                externalPlp = workMalNode.ParentExtension is PlpDevice;
                workMalNode = workMalNode.ParentMalNode;
            }

            if (externalPlp)
            {
                return Option_ExtendedConnectorNamespace;
            }
            else
            {
                // Outside an external PLP, Option_OnlyExtendedPlpNamespace suppresses the extended
                // namespace even when Option_ExtendedConnectorNamespace is set.
                return !(Option_OnlyExtendedPlpNamespace) && Option_ExtendedConnectorNamespace;
            }
        }

        /// <summary>
        /// Used to initialize signal-specific attributes, that become available after the import process has finished.
        /// </summary>
        public virtual void InitializeSignalAfterImport()
        {
            
        }

        /// <summary>
        /// Initializes signal attributes after the import process (*.dbc/*.ldf) is finished.
        /// </summary>
        /// <param name="connectorNode">connector node holding the imported ECUs</param>
        /// <param name="fileName">name of the imported file</param>
        public static void InitializeSignalsAfterImport(IMalNode connectorNode, string fileName)
        {
            var ecuList = Ecu.GetEcusForFileName(connectorNode, fileName);
            // When no ECUs exist for the file, no signal is initialized.
            if (ecuList == null)
            {
                return;
            }

            var signalList = new List<IMalNode>();
            foreach (var ecu in ecuList)
            {
                signalList.AddRange(Signal.GetAllSignalsOfNode(ecu));
            }

            foreach (var signal in signalList)
            {
                // Signals whose extension is not a SignalNamespace are skipped.
                var signalExtension = signal.Extension as SignalNamespace;
                if (signalExtension != null)
                {
                    signalExtension.InitializeSignalAfterImport();
                }
            }
        }

        private double _timeout
        {
            get
            {
                double timeout;

                // If timeout parameter is set, evaluate timeout
                if (this.MalNode.HasParameterValue("timeout"))
                {
                    // An explicitly set timeout parameter always takes priority over any
                    // generalized timeout.
                    timeout = (double)this.MalNode.ReadParameterValue("timeout", 0);
                }
                else if (this.GeneralTimeoutActivated()) // otherwise evaluate generalized timeout
                {
                    // The 1e-12 guard keeps a zero or near-zero sample rate from being divided
                    // into. Otherwise the description's NoValueTimeout is used instead.
                    if (Option_DeriveTimeoutFromSamplerate && System.Math.Abs(this.MalNode.SampleRate) > 1e-12)
                    {
                        var channel = this.MalNode as IMalChannel;
                        // Non-cyclic channels get no derived timeout, so they fall back to 0.
                        if (channel != null && channel.Cyclic)
                        {
                            // The timeout is the scaled sample period, e.g. scale 3 and sample
                            // rate 10 give 3 * (1 / 10) = 0.3.
                            timeout = ((Option_SamplerateToTimeoutScale * (1 / MalNode.SampleRate)));
                        }
                        else
                        {
                            timeout = 0;
                        }
                    }
                    else
                    {
                        var malDescription = this.MalNode.MalDescription as IMalDescriptionEx;
                        var channel = this.MalNode as IMalChannel;

                        // A cyclic channel without an IMalDescriptionEx description also falls
                        // back to 0.
                        if (malDescription != null && channel != null && channel.Cyclic)
                        {
                            timeout = malDescription.NoValueTimeout;
                        }
                        else
                        {
                            timeout = 0;
                        }
                    }
                }
                else // set timeout to 0, if neither plp nor mdf timeout exist or are evaluated.
                {
                    timeout = 0;
                }

                return timeout;
            }

            set
            {
                this.MalNode.SetParameter("timeout", value);
            }
        }

        /// <summary>
        /// Get or set the timeout (formatted according to exiting format definition) 
        /// </summary>
        public string Timeout
        {
            get
            {
                // The computed value is formatted, so a generalized timeout is shown even while
                // the parameter is unset.
                return this.MalNode.FormatParameterValue("timeout", this._timeout);
            }
            set
            {
                string error = string.Empty;
                object xvalue = this.MalNode.ScanParameterValue("timeout", value, ref error);
                // Input that fails to scan is ignored and the parameter keeps its value. A
                // successful set stores an explicit parameter, which from then on overrides the
                // generalized timeout.
                if (string.IsNullOrEmpty(error))
                {
                    this._timeout = (double)xvalue;
                }
            }
        }

        /// <summary>
        /// Validate the given value. Return null, if the given value is valid.
        /// </summary>
        /// <param name="newValue">new value</param>
        /// <returns>error message</returns>
        public string ValidateTimeout(object newValue)
        {
            string error = string.Empty;
            // Uses the same scan as the Timeout setter, so this returns exactly the error that
            // would make the setter ignore the value.
            this.MalNode.ScanParameterValue("timeout", newValue, ref error);
            return error;
        }

        /// <summary>
        /// Scales and rounds notification rate after a change of the source sample rate.
        /// Writes the result to the source timelog container of the signal.
        /// </summary>
        /// <param name="newValue">Unscaled sample rate.</param>
        public virtual void ChangeNotificationSampleRate(double newValue)
        {
            // Only links in timelog signal groups that point at this channel and whose group
            // storage mode is FromChannel are updated. Groups with other storage modes keep their
            // rate.
            IEnumerable<IMalNode> methodBasedTimelogs = Datasets.GetAllIMethodNodesOfSystem(MalNode.MalSystem)
                                                                    .Where(method => method.Extension is Timelog)
                                                                    .SelectMany(timelog => timelog.ChildMalNodeList)
                                                                    .Where(x => x.Extension is TimelogSignalGroup)
                                                                    .SelectMany(signalGroup => signalGroup.ChildMalNodeList)
                                                                    .Where(x => x is IMalChannelLink && x.Extension is TimelogSignalGroupChannelLink)
                                                                    .Where(x => ((IMalChannelLink)x).LinkedChannel == this.MalNode
                                                                            && (TimelogSignalGroup.TimelogStorageMode)(int)x.ParentMalNode.GetParameter("StorageMode") == TimelogSignalGroup.TimelogStorageMode.FromChannel);

            foreach (var timeContainer in methodBasedTimelogs)
            {
                // Rounded to three decimals with the default midpoint-to-even rule, e.g. 12.34567
                // becomes 12.346 and 0.0125 becomes 0.012.
                double value = Math.Round(newValue, 3);
                timeContainer.WriteParameterValue("StorageRate", value);
            }
        }
        /// <summary>
        /// Cycles through the full list of signals within the connector and protects the name and namespace configuration against multiply used (printed) namespaces.
        /// </summary>
        /// <param name="malNode">node whose active channels are checked</param>
        /// <returns>resulting configuration state</returns>
        public static ConfigurationState CheckNamespaceUnique(IMalNode malNode)
        {
            // Keys are the printed namespaces, compared case-sensitively, so names differing only
            // in case count as distinct.
            var usedNamespaces = new Dictionary<string, List<IMalNode>>();

            foreach (IMalChannel channel in malNode.GetActiveChannelList())
            {
                var signalNamespace = channel.Extension as SignalNamespace;
                if (signalNamespace != null)
                {
                    List<IMalNode> usedChannel;
                    if (!usedNamespaces.TryGetValue(signalNamespace.NamespaceSignal, out usedChannel))
                    {
                        usedNamespaces.Add(signalNamespace.NamespaceSignal, new List<IMalNode> { channel });
                    }
                    else {
                        usedChannel.Add(channel);
                    }
                
                }


            }

            ConfigurationState status;
            status = ConfigurationState.Ok;

            // The message depends on whether the logger object of the checked node uses
            // namespaces.
            string errorNamespaceNotUnique = ((LoggerObject)malNode.Extension).Option_UseNamespace ? Configuration.Properties.Resources.ErrorNamespaceNotUnique : Configuration.Properties.Resources.ErrorNotAllowedEqualNames;

            foreach (KeyValuePair<string, List<IMalNode>> kvp in usedNamespaces)
            {
                // Every channel passes through ManageErrorStatus, channels sharing a namespace
                // with true and single ones with false.
                bool errorState = kvp.Value.Count > 1;

                // Status starts as Ok and the results of all channels are OR-combined into it.
                status = kvp.Value.Aggregate(status, (current, t) => current | ((LoggerObject)t.Extension).ManageErrorStatus(
                    LoggerObject.UniqueStatusId.ErrorNamespaceNotUnique,
                    errorNamespaceNotUnique,
                    errorState));
            }

            return status;
        }

        /// <summary>
        /// Exports the timeout parameter, if applicable. 
        /// If no timeout exists, but generalized timeouts are activated, calculates and exports a generalized timeout.
        /// If neither the timeout parameter nor a generalized timeout exists, exports a timeout of value 0.
        /// </summary>
        /// <param name="iw">writer to export</param>
        /// <param name="node">node whose timeout is exported</param>
        public void DoExportTimeout(DatalogConfigurationWriter iw, IMalNode node = null)
        {
            // Nothing is written when the signal does not support timeouts.
            if (this.SupportsTimeout())
            {
                var value = 0d;
                // The given node's timeout is exported only if it carries a SignalNamespace
                // extension. Otherwise this signal's own timeout is used.
                if (node != null && node.Extension is SignalNamespace)
                {
                    value = (node.Extension as SignalNamespace)._timeout;
                }
                else
                {
                    value = _timeout;
                }

                iw.WriteParameter(
                    "timeout",
                    value,
                    DatalogParameterType.Milliseconds);
            }
        }
    }
}
