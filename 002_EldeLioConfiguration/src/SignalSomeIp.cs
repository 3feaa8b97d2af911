/*
 * Exports one SOME/IP signal as a "someip" element of the datalog configuration. CanExport
 * requires the node to be an active IMalSignalSomeIp whose four nearest ancestors are active, and
 * requires both the ECU extension, when present, and the signal's own configuration to check as
 * Ok; otherwise DoExport writes nothing. The namespace path and the station name come from the
 * EcuTransportLayerSomeIp extension among the ancestors. The service and method IDs are split from
 * the signal's 32-bit message ID. Source describes where the signal comes from as a JSON object
 * naming the ECU's A2L file, the parent message and the signal.
 */
using System;

using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Base;
using CALVETIX.Visual.Dialogs.ExceptionDialog;

using EldeLio.Configuration.Properties;
namespace EldeLio
{
    /// <summary>
    /// provides the functionality of the signal.
    /// </summary>
    public class SignalSomeIp : TriggerConfigForSignal, ISignalCheckConfiguration
    {        
        public SignalSomeIp() :
            base(null, null, null, null, TriggerSelectionOptions.Selectable)
        {
        }
        public override string NamespacePath
        {
            get
            {
                // Without the namespace option or a parent node no path is produced, since the
                // path ends with the parent's name.
                if (!Option_UseNamespace || MalNode.ParentMalNode == null)
                {
                    return string.Empty;
                }

                IMalNode ecuNode = GetAncestorWithExtensionType(typeof(EcuTransportLayerSomeIp));
                if (ecuNode == null)
                {
                    return string.Empty;
                }

                // The ECU transport layer prefix is joined with the parent node's name in single
                // quotes; prefix P and parent M give P::'M'.
                string absolutePath = ((EcuTransportLayerSomeIp)(ecuNode.Extension)).NamespacePrefix + "::'" + MalNode.ParentMalNode.Name + "'";

                IMalNode connectNode = GetAncestorWithExtensionType(typeof(ConnectorEth));

                // If extended connector namespace are defined directly on connector level of node.
                // If this check is performed, apply additionally a ConnectorExtension.
                // If not do not apply ConnectorExtesion
                if (CombinedExtendedConnectorNamespace(MalNode) && connectNode != null)
                {
                    // The connector name is added only when a ConnectorEth ancestor exists;
                    // otherwise the path without it is returned.
                    return string.Format(@"'{0}'::{1}", connectNode.Name, absolutePath);
                }

                return absolutePath;
            }
        }

        /// <summary>
        /// Gets the Source
        /// </summary>
        protected override string Source
        {
            get
            {
                if (MalNode.ParentMalNode == null)
                {
                    return string.Empty;
                }

                IMalEcu malEcu = MalNode.GetAncestorOfType(typeof(IMalEcu)) as IMalEcu;

                if (malEcu == null)
                {
                    return string.Empty;
                }

                // Doubled braces are literal braces in string.Format, so with file F, parent M and
                // signal S this yields
                // {"filename":"F","filetype":"xml/fbx","message":"M","signal":"S"}.
                return string.Format(@"{{""filename"":""{0}"",""filetype"":""xml/fbx"",""message"":""{1}"",""signal"":""{2}""}}", malEcu.A2LFile, MalNode.ParentMalNode.Name, MalNode.Name);

            }
        }

        public ushort ServiceId
        {
            get
            {
                // The upper 16 bits of MessageID form the service ID: 0x12340056 gives 0x1234.
                return Convert.ToUInt16((((IMalSignalSomeIp)MalNode).MessageID >> 16) & 0xFFFF);
            }
        }

        public ushort MethodId
        {
            get
            {
                // The lower 16 bits form the method ID: 0x12340056 gives 0x0056.
                return Convert.ToUInt16((((IMalSignalSomeIp)MalNode).MessageID) & 0xFFFF);
            }
        }

        /// <summary>
        /// Checks if some tasks can be done with this SOME IP signal and gives a result if things should be exported
        /// </summary>
        public override bool CanExport()
        {
            if (!MalNode.Active)
            {
                return false;
            }

            if (!(MalNode is IMalSignalSomeIp))
            {
                return false;
            }

            // Walks up four parent levels and requires each to be active; each level is
            // dereferenced without a null check, so the code assumes the signal has at least four
            // ancestors.
            if (!MalNode.ParentMalNode.Active)
            {
                return false;
            }

            if (!MalNode.ParentMalNode.ParentMalNode.Active)
            {
                return false;
            }

            if (!MalNode.ParentMalNode.ParentMalNode.ParentMalNode.Active)
            {
                return false;
            }

            if (!MalNode.ParentMalNode.ParentMalNode.ParentMalNode.ParentMalNode.Active)
            {
                return false;
            }

            // An ECU extension that is absent or of another type does not block export; only an
            // Ecu extension whose own check fails does.
            Ecu someIpEcu = MalNode.GetAncestorOfType(typeof(IMalEcu)).Extension as Ecu;
            if (someIpEcu != null && someIpEcu.CheckConfiguration() != ConfigurationState.Ok)
            {
                return false;
            }

            if (this.CheckConfiguration() != ConfigurationState.Ok)
            {
                return false;
            }

            return true;
        }

        public override string DoExport(DatalogConfigurationWriter iw, IMalNode malNode)
        {
            if (!CanExport())
            {
                return string.Empty;
            }

            IMalSignalSomeIp malSignalSomeIp = (IMalSignalSomeIp)this.MalNode;

            // Reports the SOME/IP export as the node's current operation before any output is
            // written.
            MalNode.SetCurrentOperation(Resources.CurrentOperationExportingSomeIp);

            iw.WriteOpenTag("someip");
            iw.WriteParameter("name", malNode.Name, DatalogParameterType.String);
            iw.WriteParameter("namespace", this.NamespacePath, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("desc", malNode.Comment, DatalogParameterType.String);
            iw.WriteParameter("unit", ((IMalChannel)malSignalSomeIp).PhysicalUnit, DatalogParameterType.String);
            iw.WriteParameter("source", this.Source, DatalogParameterType.String);
            iw.WriteParameter("signalnumber", malNode, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("special", this.GetSpecialTaskAsString(malNode), DatalogParameterType.String);
            DoExportTimeout(iw, malNode);
            Signal.DoExportPersistence(malNode, iw);
            // The station name is read from the grandparent node, whose extension is cast to
            // EcuTransportLayerSomeIp.
            iw.WriteParameter("station", ((EcuTransportLayerSomeIp)MalNode.ParentMalNode.ParentMalNode.Extension).StationName, DatalogParameterType.String);
            // Service and method IDs are written as hexadecimal ushorts.
            iw.WriteParameter("serviceid", ServiceId, DatalogParameterType.UshortHex);
            iw.WriteParameter("methodid", MethodId, DatalogParameterType.UshortHex);
            iw.WriteParameter("bitoffset", malSignalSomeIp.StartBit, DatalogParameterType.Integer);
            iw.WriteParameter("bitlength", malSignalSomeIp.BitCount, DatalogParameterType.Integer);
            iw.WriteParameter("byteorder", GetDatalogByteOrderName((((IMalSignalSomeIp)MalNode).ByteOrder)), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("signed", malSignalSomeIp.DataType, DatalogParameterType.DataType);

            if (this.ShouldDecimalPlacesBeWritten())
            {
                iw.WriteParameter("decimal_places", this.GetDecimalPlaces(), DatalogParameterType.Integer);
            }

            DoExportValidRanges(iw);
            DoExportSignalCheckSettings(iw);
            Signal.DoExportCompuMethod(this.MalNode, iw);

            iw.WriteCloseTag("someip");
            // Always returns empty; the element is produced only through the writer.
            return string.Empty;
        }
    }
}
