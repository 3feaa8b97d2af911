/*
 * Serves as the common base for ECU protocol stations. It keeps one compute method manager per
 * station, creating it after user creation or after loading when none exists yet, and sets the
 * nearest CAN connector ancestor to use acknowledge. Seed-and-key settings are read from the
 * node's parameters and from its XCP or CCP interface, then written as an skb block holding a
 * base64 file or an skf block holding a key. Checks for duplicate DAQ list names, duplicate
 * station names and a missing skb file are combined in CheckConfiguration, which CanExport runs
 * before the parent Ecu check. An optional versioncheck block is also exported.
 */
namespace EldeLio
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Configuration;
    using EldeLio.Configuration.Properties;
    using CALVETIX.IPEmotion.Acquisition.MalApi;
    using CALVETIX.Shared.Types;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Lantavio EcuStationBase Datalog Import
    /// </summary>
    public class EcuProtocolStationBase : LoggerObject
    {
        /// <summary>
        /// List of all Compute Methods for all extensions of this station.
        /// </summary>
        public ComputeMethodManager ComputeMethodsManager;

        /// <summary>
        /// The manager is created only when absent, so compute methods already collected for this
        /// station are kept. The CAN connector is then changed before the children are initialized.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public override void InitAfterUserCreate()
        {
            if (null == this.ComputeMethodsManager)
            {
                ComputeMethodsManager = new ComputeMethodManager();
            }

            // The returned node is the nearest ancestor whose extension is a ConnectorCan; it is
            // cast to IMalConnectorCan to set UseAcknowledge, and an information status tells the
            // user about that change.
            IMalNode connectorCan = this.GetAncestorWithExtensionType(typeof(ConnectorCan));
            if (connectorCan != null)
            {
                ((IMalConnectorCan)connectorCan).UseAcknowledge = true;
                connectorCan.AddStatusInformation(Resources.InformationCanConnectorUseAcknowledge);
            }

            this.InitAfterUserCreateForChildren();
        }

        [ExcludeFromCodeCoverage]
        public override void CleanupBeforeUserDelete()
        {
            CleanupBeforeUserDeleteForChildren();
        }

        /// <summary>
        /// The manager is not created here when one already exists.
        /// EcuSignalDaqList.CheckScalingMode calls Update on it without a null check, so it has to
        /// exist once loading is done.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public override void InitAfterLoad()
        {
            if (this.ComputeMethodsManager == null)
            {
                ComputeMethodsManager = new ComputeMethodManager();
            }
        }

        /// <summary>
        /// Gets a value indicating whether use skf.
        /// </summary>
        /// <value>The use Skf.</value>
        public bool UseSkf
        {
            get
            {
                // Falls back to false when the parameter is not set; the cast expects the stored
                // value to be a bool.
                return (bool)this.MalNode.ReadParameterValue("UseSKF", false);
            }
        }

        /// <summary>
        /// Gets a value Skf.
        /// </summary>
        /// <value>The Skf.</value>
        public UInt64 SkfValue
        {
            get
            {
                // The default is boxed as UInt64 so the unboxing cast matches its type when the
                // parameter is missing.
                return (UInt64)this.MalNode.ReadParameterValue("SKFValue", (UInt64)0);
            }
        }

        /// <summary>
        /// Gets or sets the Skf length.
        /// </summary>
        /// <value>The Skf length.</value>
        public int SkfLength
        {
            get
            {
                // Falls back to a length of one byte when the parameter is not set.
                return (int)this.MalNode.ReadParameterValue("SKFLength", 1);
            }

            set
            {
                this.MalNode.SetParameter("SKFLength", value);
            }
        }

        /// <summary>
        /// Get the byte length of skf value
        /// </summary>
        /// <returns></returns>
        private static int GetByteLengthOfSkfValue(UInt64 skfValue)
        {
            // Counts the bytes of the value from its highest non-zero byte, checking only the low
            // six bytes from the top down. For 0x1234 the mask moves down from 0xFF0000000000
            // until 0xFF00 matches, which gives 2. Zero ends the loop at length 1, and so does a
            // value whose only set bits lie above bit 47.
            UInt64 mask = 0xFF0000000000;
            var length = 6;
            while (length > 1)
            {
                if ((skfValue & mask) != 0)
                {
                    break;
                }

                length--;
                mask = (UInt64)(mask >> 8);
            }

            return length;
        }

        /// <summary>
        /// Calls when parameter skf value changed.
        /// </summary>
        /// <param name="newValue">The new value.</param>
        public void OnChangeParameterSkfValue(UInt64 newValue)
        {
            // The length is recomputed whenever the key changes. A stored length that later
            // differs from the key's byte count is only flagged at export time.
            SkfLength = GetByteLengthOfSkfValue(newValue);
        }

        /// <summary>
        /// Exports the seed and key code.
        /// </summary>
        /// <param name="iw">The iw.</param>
        /// <param name="useSkb">Use Skb file.</param>
        /// <param name="customPath">The custom path.</param>
        /// <param name="skbFileName">Skb filename.</param>
        protected void ExportSeedAndKey(DatalogConfigurationWriter iw, bool useSkb, string customPath, string skbFileName)
        {
            // The skb file wins over skf, so when useSkb is true no skf block is written even if
            // UseSkf is set.
            if (useSkb)
            {
                // export the skb file
                try
                {
                    // The size written is the length of the base64 text, not of the raw file; for
                    // example, 3 file bytes give 4 characters.
                    var skbblobdata = Convert.ToBase64String(File.ReadAllBytes(Path.Combine(customPath, "SeedAndKey", skbFileName)));
                    // The tags are opened only after the file has been read and encoded, so a read
                    // failure leaves no partial skb block.
                    iw.WriteOpenTag("skb");
                    iw.WriteParameter("size", skbblobdata.Length, DatalogParameterType.Integer);
                    iw.WriteOpenTag("blobdata");
                    iw.WriteLine(skbblobdata);
                    iw.WriteCloseTag("blobdata");
                    iw.WriteCloseTag("skb");
                }
                catch (Exception)
                {
                    // Any exception while reading is turned into an information status that shows
                    // the full path, and nothing is exported for seed and key.
                    MalNode.AddStatusInformation(string.Format(Resources.InformationCanNotReadSkbFile, Path.Combine(customPath, "SeedAndKey", skbFileName)));
                }
            }
            else if (this.UseSkf)
            {
                // A length that does not match the key's byte count only raises an exclamation;
                // export still goes on and writes the stored length.
                if (this.SkfLength != GetByteLengthOfSkfValue(SkfValue))
                {
                    MalNode.AddStatusExclamation(Resources.InformationSkfLengthLessThanSizeOfSkfValue);
                }

                // export the skf file
                iw.WriteOpenTag("skf");
                iw.WriteParameter("key_length", this.SkfLength, DatalogParameterType.Integer);
                iw.WriteParameter("key", this.SkfValue, DatalogParameterType.Ulong);
                iw.WriteCloseTag("skf");
            }
        }

        /// <summary>
        /// Checks the name of the daq list.
        /// </summary>
        /// <returns>Configuration state.</returns>
        public ConfigurationState CheckDaqListName()
        {
            var state = ConfigurationState.Ok;

            // Polling lists are left out, so they never take part in the name clash check.
            var enabledDaqLists = this.MalNode.ChildMalNodeList.Where(
                x => x is IMalDaqList && (((IMalDaqList)x).DaqType != IMalDaqList.SpecialDaqListType.Polling))
                .ToList();

            foreach (var daqList in enabledDaqLists)
            {
                // A list clashes only if it has an active child and at least one other such list
                // has the same name. For example, two lists named A that each hold an active
                // signal are both flagged; if one holds none, neither is flagged.
                var sameNameExists = daqList.ChildMalNodeList.Any(x => x.Active) &&
                enabledDaqLists.Count(x => x.Name == daqList.Name && x.ChildMalNodeList.Any(y => y.Active)) > 1;

                state |= ((LoggerObject)daqList.Extension).ManageErrorStatus(UniqueStatusId.ErrorNotAllowedEqualNames, Resources.ErrorNotAllowedEqualNames, sameNameExists);
            }

            return state;
        }

        /// <summary>
        /// Checks the name of the station.
        /// </summary>
        /// <returns>Configuration state.</returns>
        public virtual ConfigurationState CheckStationName()
        {
            // An inactive station skips the check only when it is not an ISignalEngineStation, so
            // signal engine stations are checked even while inactive.
            if (!MalNode.Active && !(this is ISignalEngineStation))
            {
                return ConfigurationState.Ok;
            }

            // Compares against the other signal engine stations in the system that are active,
            // whose station node is active and that have no inactive ancestor. The status is set
            // on the station node of this station's extension.
            var isnameEqual = Connector.GetAllISignalEngineStationNodesOfSystem(this.MalNode.MalSystem)
                .Where(x => x != this.MalNode && ((ISignalEngineStation)x.Extension).StationNode.Active && !IsAnyAncestorInactive(x))
                .ToList().Any(x => x.Active && ((ISignalEngineStation)x.Extension).StationName == ((ISignalEngineStation)MalNode.Extension).StationName);
            return ((LoggerObject)((ISignalEngineStation)MalNode.Extension).StationNode.Extension).ManageErrorStatus(
                UniqueStatusId.ErrorNotAllowedEqualNames, Resources.ErrorNotAllowedEqualNames, isnameEqual);
        }

        /// <summary>
        /// This property and the next two ask the XCP interface first, then the CCP interface, and
        /// fall back to an empty string or false for other nodes.
        /// </summary>
        private string CustomDirectory
        {
            get
            {
                var protocol_xcp = this.MalNode as IMalProtocolXcp;
                if (protocol_xcp != null)
                {
                    return protocol_xcp.CustomDirectory;
                }

                var protocol_ccp = this.MalNode as IMalProtcolCcp;
                return protocol_ccp != null ? protocol_ccp.CustomDirectory : string.Empty;
            }
        }

        private string SeedAndKeyFilename
        {
            get
            {
                var protocol_xcp = this.MalNode as IMalProtocolXcp;
                if (protocol_xcp != null)
                {
                    return protocol_xcp.SeedAndKeyFilename;
                }

                var protocol_ccp = this.MalNode as IMalProtcolCcp;
                return protocol_ccp != null ? protocol_ccp.SeedAndKeyFilename : string.Empty;
            }
        }

        private bool UseSeedAndKey
        {
            get
            {
                var protocol_xcp = this.MalNode as IMalProtocolXcp;
                if (protocol_xcp != null)
                {
                    return protocol_xcp.UseSeedAndKey;
                }

                var protocol_ccp = this.MalNode as IMalProtcolCcp;
                return protocol_ccp != null && protocol_ccp.UseSeedAndKey;
            }
        }

        /// <summary>
        /// Checks Skb file for XCP and CCP protocol station
        /// </summary>
        /// <returns>State of configuration</returns>
        public ConfigurationState CheckSkbFile()
        {
            var state = ConfigurationState.Ok;

            if (this.MalNode is IMalProtocolXcp || this.MalNode is IMalProtcolCcp)
            {
                var skbPath = Path.Combine(this.CustomDirectory, "SeedAndKey", this.SeedAndKeyFilename);
                // Flagged only while seed and key is in use and the file under
                // CustomDirectory/SeedAndKey is missing or empty.
                var noValidSkbFile = this.UseSeedAndKey && (!File.Exists(skbPath) || new FileInfo(skbPath).Length <= 0);
                state |= this.ManageErrorStatus(UniqueStatusId.ErrorMissingOrEmptySkbFile, string.Format(Resources.ErrorMissingOrEmptySkbFile, skbPath), noValidSkbFile);
            }

            return state;
        }

        /// <summary>
        /// Checks the configuration.
        /// </summary>
        /// <returns>State of configuration.</returns>
        public override ConfigurationState CheckConfiguration()
        {
            var state = ConfigurationState.Ok;
            state |= this.CheckDaqListName();
            state |= this.CheckStationName();
            state |= this.CheckSkbFile();

            // The trigger check runs only for derived stations that implement
            // ITriggerConfiguration.
            if (this is ITriggerConfiguration)
            {
                state |= ((ITriggerConfiguration)this).CheckTriggerConfiguration();
            }

            return state;
        }

        /// <summary>
        /// Determines whether the station and its ECU are active and correctly configured for export.
        /// </summary>
        /// <returns>
        /// True if the station can be exported, otherwise false.
        /// </returns>
        public override bool CanExport()
        {
            // Inactivity is tested first so inactive stations skip the checks. The station's own
            // configuration is checked before that of the parent, which is cast to Ecu.
            if (IsInactive())
            {
                return false;
            }

            if (CheckConfiguration() != ConfigurationState.Ok)
            {
                return false;
            }

            if (((Ecu)MalNode.ParentExtension).CheckConfiguration() != ConfigurationState.Ok)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the byte order as String
        /// </summary>
        /// <param name="byteOrder"></param>
        /// <returns>Byte order</returns>
        protected string GetDatalogByteOrderName(ByteOrder byteOrder)
        {
            // Both Motorola orders export as motorola. Any other value apart from IntelMsbFirst
            // adds an exclamation and returns an empty string.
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
        /// Result of the ModeType
        /// </summary>
        protected enum ModeType
        {
            /// <summary>
            /// The node's mode parameter is cast to these values, and their names are written into
            /// the export, so renaming them changes the output.
            /// </summary>
            epk,
            getid,
        }

        /// <summary>
        /// Kind of OnErrorType
        /// </summary>
        protected enum OnErrorType
        {
            ignore,
            disconnect,
        }

        /// <summary>
        /// Execute export
        /// </summary>
        /// <param name="iw">Datalog Configuration Writer</param>
        /// <param name="doEpkCheck">True to do epk check, otherwise false</param>
        /// <remarks>This function is only called when the user enables this function</remarks>
        public void DoExportVersionCheck(DatalogConfigurationWriter iw, bool doEpkCheck)
        {
            // Nothing is written when the check is disabled, or when epk mode is chosen but the
            // parent ECU has no EPK.
            if (!doEpkCheck)
            {
                return;
            }

            var mode = (ModeType)(int)this.MalNode.GetParameter("mode");

            if (string.IsNullOrEmpty(((IMalEcu)this.MalNode.ParentMalNode).Epk) && mode == ModeType.epk)
            {
                return;
            }

            iw.WriteOpenTag("versioncheck");
            // Mode and onerror are written as enum names without quotes, taken from the node's
            // integer parameters.
            iw.WriteParameter("mode", mode.ToString(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("onerror", ((OnErrorType)(int)this.MalNode.GetParameter("onerror")).ToString(), DatalogParameterType.StringWithoutInvComma);
            var version = string.Empty;
            switch (mode)
            {
                case ModeType.epk:
                    {
                        // In epk mode the address and the expected version both come from the
                        // parent ECU; in getid mode the version comes from the getIdIdentifier
                        // parameter. Any other mode writes an empty version.
                        iw.WriteParameter("epk_mta", ((IMalEcu)this.MalNode.ParentMalNode).EpkAddress.ToString(), DatalogParameterType.StringWithoutInvComma);
                        version = ((IMalEcu)MalNode.ParentMalNode).Epk;
                    }

                    break;

                case ModeType.getid:
                    {
                        version = this.MalNode.ReadParameterValue("getIdIdentifier", string.Empty).ToString();
                    }

                    break;
            }

            iw.WriteParameter("version", version, DatalogParameterType.String);
            iw.WriteCloseTag("versioncheck");
        }
    }
}
