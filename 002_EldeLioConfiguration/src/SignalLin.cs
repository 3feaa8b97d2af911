/*
 * Writes the datalog "lin" entry for one LIN signal node, which is handled through the
 * IMalSignalCanDb interface. NamespacePath and the linid parameter both mask the node's CanID to
 * its low six bits, so the two values agree. CanExport requires the base checks to pass, a LIN
 * connector ancestor, and the IMalSignalCanDb type. DoExport re-checks these conditions before
 * writing all parameters inside one tag and returns an empty string.
 */
using System;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using EldeLio.Configuration.Properties;

namespace EldeLio
{
    /// <summary>
    /// Configuration for LIN signal
    /// </summary>
    public //* Change class visibility from internal to public to deserialize configuration file into custom object.
        class SignalLin : TriggerConfigForSignal, ITriggerConfiguration, ISignalCheckConfiguration
    {
        /// <summary>
        /// Constructor. 
        /// </summary>
        public SignalLin()
            : base(null, null, null, null, TriggerSelectionOptions.Selectable)
        {
        }

        /// <summary>
        /// Get the LIN connector
        /// </summary>
        public IMalNode ConnectorNode
        {
            get
            {
                // Tries the plain LIN connector type first and the PLP connector type second. The
                // result is null when neither is an ancestor.
                return this.MalNode.GetAncestorOfType("ConnectorLin") ?? this.MalNode.GetAncestorOfType("ConnectorLinPlp");
            }
        }

        /// <summary>
        /// Get the namespace path (channel name & signal name)
        /// </summary>
        public override string NamespacePath
        {
            get
            {
                // Only the parent is checked here. The format call below casts MalNode directly to
                // both IMalChannel and IMalSignalCanDb.
                if (!this.Option_UseNamespace || this.MalNode.ParentMalNode == null)
                {
                    return string.Empty;
                }

                // Example: ConnectionInfo A, parent F and CanID 0x7A give 'A'::'F'::'58', because
                // 0x7A & 63 = 0x3A = 58.
                return string.Format(
                    "'{0}'::'{1}'::'{2}'", ((IMalChannel)this.MalNode).ConnectionInfo, this.MalNode.ParentMalNode.Name, ((IMalSignalCanDb)this.MalNode).CanID & 63);
            }
        }

        /// <summary>
        /// Get if export of this signal is possible (all options are set)
        /// </summary>
        public override bool CanExport()
        {
            if (!base.CanExport())
            {
                return false;
            }

            // Without a connector, neither the channel alias nor the channel number could be
            // written.
            if (this.ConnectorNode == null)
            {
                return false; // Connector channel must not be null
            }

            if (!(this.MalNode is IMalSignalCanDb))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Write datalog configuration specified by the module path
        /// </summary>
        /// <param name="iw">writer to export</param>
        /// <param name="malNode">node to export</param>
        /// <returns>empty string</returns>
        public override string DoExport(DatalogConfigurationWriter iw, CALVETIX.IPEmotion.Acquisition.MalApi.IMalNode  malNode)
        {
            // Returns before the tag is opened, so an unexportable signal writes nothing.
            if (!this.CanExport())
            {
                return string.Empty;
            }

            var node = this.MalNode as IMalSignalCanDb;
            var connectorNode = this.ConnectorNode;
            if (node == null || connectorNode == null)
            {
                return string.Empty;
            }

            this.MalNode.SetCurrentOperation(Resources.CurrentOperationExportingLin);

            iw.WriteOpenTag("lin");

            iw.WriteParameter("name", malNode.Name, DatalogParameterType.String);
            iw.WriteParameter("namespace", this.NamespacePath, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("desc", malNode.Comment, DatalogParameterType.String);
            iw.WriteParameter("unit", node.PhysicalUnit, DatalogParameterType.String);
            iw.WriteParameter("datatype", this.GetDataType(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("special", this.GetSpecialTaskAsString(malNode), DatalogParameterType.String);
            iw.WriteParameter("source", this.Source, DatalogParameterType.String);

            var asystem = this.GetSystem();
            // Writes the connector's node name when the system references channels by alias, and
            // the Connector extension's channel number otherwise.
            if (asystem.ReferenceViaAlias)
            {
                iw.WriteParameter("linchalias", connectorNode.Name, DatalogParameterType.String);
            }
            else
            {
                iw.WriteParameter("linch", (connectorNode.Extension as Connector).ChannelNumber, DatalogParameterType.Ushort);
            }

            // Uses the same six-bit mask as NamespacePath, e.g. 0x7A gives 58.
            iw.WriteParameter("linid", node.CanID & 0x3F, DatalogParameterType.Integer);
            iw.WriteParameter("linbitoffset", node.StartBit, DatalogParameterType.Integer);
            iw.WriteParameter("linbitlength", node.BitCount, DatalogParameterType.Integer);
            iw.WriteParameter("linsigned", node.DataType, DatalogParameterType.DataType);
            iw.WriteParameter("linformat", this.GetDatalogByteOrderName(node.ByteOrder), DatalogParameterType.StringWithoutInvComma);
            // The timeout is written before the bitmask here, while FlexRay writes it after the
            // bitmask.
            this.DoExportTimeout(iw, malNode);
            iw.WriteParameter("bitmask", node.BitMask, DatalogParameterType.Ulong);

            Signal.DoExportPersistence(malNode, iw);

            iw.WriteParameter("signalnumber", malNode, DatalogParameterType.StringWithoutInvComma);

            // New for cyclic channels
            if (node.Cyclic)
            {
                // Written only for cyclic signals, using the node's sample rate.
                iw.WriteParameter("expected_updaterate", this.MalNode.SampleRate, DatalogParameterType.Double);
            }

            if (this.ShouldDecimalPlacesBeWritten())
            {
                iw.WriteParameter("decimal_places", this.GetDecimalPlaces(), DatalogParameterType.Integer);
            }

            this.DoExportValidRanges(iw);
            this.DoExportSignalCheckSettings(iw);
            // The conversion method is written last, just before the entry is closed.
            Signal.DoExportCompuMethod(this.MalNode, iw);
            iw.WriteCloseTag("lin");
            return string.Empty;
        }

    }
}
