/*
 * Writes the datalog "flexray" entry for one FlexRay signal node held in MalNode. NamespacePath
 * builds a quoted '::' path from the channel's connection info, the parent node's name and the
 * frame ID, optionally followed by the frame's cycle values. CanExport requires the base checks to
 * pass, a FlexRay connector ancestor, a frame as parent or grandparent, and a node of type
 * IMalSignalFlexRay. DoExport runs those checks first, then writes every parameter in a fixed
 * order between one open and one close tag. It returns an empty string in every case.
 */
using System;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Types;
using EldeLio.Configuration.Properties;

namespace EldeLio
{
    /// <summary>
    /// Configuration for FlexRay signal
    /// </summary>
    public //* Change class visibility from internal to public to deserialize configuration file into custom object.
        class SignalFlexRay : TriggerConfigForSignal, ITriggerConfiguration, ISignalCheckConfiguration
    {
        /// <summary>
        /// Constructor. 
        /// </summary>
        public SignalFlexRay()
            : base(null, null, null, null, TriggerSelectionOptions.Selectable)
        {
        }

        /// <summary>
        /// Get the node of the FlexRay connector
        /// </summary>
        public IMalNode ConnectorNode
        {
            get
            {
                // Tries the plain FlexRay connector type first and the PLP connector type second.
                // The result is null when neither is an ancestor, which makes CanExport fail.
                return this.MalNode.GetAncestorOfType("ConnectorFlexRay") ?? this.MalNode.GetAncestorOfType("ConnectorFlexRayPlp");
            }
        }

        /// <summary>
        /// Get the node of the FlexRay Frame
        /// </summary>
        public IMalFrameFlexRay FrameNode
        {
            get
            {
                // The frame is the parent when the signal sits directly under it. It is the
                // grandparent when a PDU node lies in between.
                return this.MalNode.ParentMalNode as IMalFrameFlexRay ?? this.MalNode.ParentMalNode.ParentMalNode as IMalFrameFlexRay;
            }
        }

        /// <summary>
        /// Get the namespace path (channel name & signal name)
        /// </summary>
        public override string NamespacePath
        {
            get
            {
                // The grandparent check is needed because the frame lookup below falls back to
                // ParentMalNode.ParentMalNode.
                if (!this.Option_UseNamespace || this.MalNode.ParentMalNode == null || this.MalNode.ParentMalNode.ParentMalNode == null)
                {
                    return string.Empty;
                }
                var channel = this.MalNode as IMalChannel;
                var framenode = this.MalNode.ParentMalNode as IMalFrameFlexRay ?? this.MalNode.ParentMalNode.ParentMalNode as IMalFrameFlexRay;
                if (channel == null || framenode == null)
                {
                    return string.Empty;
                }
                // This is the immediate parent's name, so it is the frame's own name when no PDU
                // node lies in between.
                var pdu = this.MalNode.ParentMalNode.Name;
                // Example: ConnectionInfo A, parent P1 and FrameID 5 give 'A'::'P1'::'5'.
                var namespacepath =
                string.Format("'{0}'::'{1}'::'{2}'", channel.ConnectionInfo, pdu, framenode.FrameID);

                //* append BaseCycle and CycleRepetition to the FlexRay namespace
                if (this.Option_ExtendedFlexRayNamespace)
                {
                    // With BaseCycle 0 and CycleRepetition 4, the example above becomes
                    // 'A'::'P1'::'5'::'0'::'4'.
                    namespacepath += string.Format("::'{0}'::'{1}'", framenode.BaseCycle, framenode.CycleRepetition);
                }

                return namespacepath;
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

            // Checks run from cheapest to most specific, and the first failing check returns
            // false.
            if (this.ConnectorNode == null)
            {
                return false; // Connector channel must not be null
            }

            if (this.FrameNode == null)
            {
                return false; // Frame node must not be null
            }

            if (!(this.MalNode is IMalSignalFlexRay))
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
            // Returns before any tag is opened, so a signal that cannot be exported leaves no
            // partial entry in the writer.
            if (!this.CanExport())
            {
                return string.Empty;
            }


            var node = this.MalNode as IMalSignalFlexRay;
            var pdu = this.MalNode.ParentMalNode as IMalPdu;
            var frame = this.FrameNode;
            var connectorNode = this.ConnectorNode;
            if (node == null || frame == null || connectorNode == null)
            {
                return string.Empty;
            }

            // Sets the current operation label before any output is written.
            this.MalNode.SetCurrentOperation(Resources.CurrentOperationExportingFlexRay);


            // Every parameter up to the matching close tag at the end belongs to this entry, and
            // the call order here is the order of the output.
            iw.WriteOpenTag("flexray");

            iw.WriteParameter("name", malNode.Name, DatalogParameterType.String);
            iw.WriteParameter("namespace", this.NamespacePath, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("desc", malNode.Comment, DatalogParameterType.String);
            iw.WriteParameter("unit", node.PhysicalUnit, DatalogParameterType.String);
            iw.WriteParameter("datatype", this.GetDataType(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("special", this.GetSpecialTaskAsString(malNode), DatalogParameterType.String);
            iw.WriteParameter("source", this.Source, DatalogParameterType.String);

            var asystem = this.GetSystem();
            // The connector is identified either by its node name as an alias or by the channel
            // number of its Connector extension, depending on the system setting.
            if (asystem.ReferenceViaAlias)
            {
                iw.WriteParameter("flexraychalias", connectorNode.Name, DatalogParameterType.String);
            }
            else
            {
                iw.WriteParameter("flexraych", (connectorNode.Extension as Connector).ChannelNumber, DatalogParameterType.Ushort);
            }

            iw.WriteParameter("flexrayid", frame.FrameID, DatalogParameterType.Integer);
            // Frame-level cycle divisor and modulus are written only when the signal has no cycle
            // list of its own. Otherwise each cycle is written in the flexraycycles block near the
            // end.
            if (node.CycleList.Count == 0)
            {
                iw.WriteParameter("flexraycyclediv", frame.CycleRepetition, DatalogParameterType.Integer);
                iw.WriteParameter("flexraycyclemod", frame.BaseCycle, DatalogParameterType.Integer);
            }


            // pdu is non-null only when the parent is an IMalPdu, so signals placed directly under
            // a frame get no PDU parameters.
            if (pdu != null)
            {
                iw.WriteParameter("pduid", pdu.PduID, DatalogParameterType.Integer);
                iw.WriteParameter("pduid_byteorder", this.GetDatalogPduByteOrderName(pdu.ByteOrder), DatalogParameterType.StringWithoutInvComma);
            }
            iw.WriteParameter("flexrayformat", this.GetDatalogByteOrderName(node.ByteOrder), DatalogParameterType.StringWithoutInvComma);

            iw.WriteParameter("flexraybitoffset", node.StartBit, DatalogParameterType.Integer);
            iw.WriteParameter("flexraybitlength", node.BitCount, DatalogParameterType.Integer);
            iw.WriteParameter("flexraysigned", node.DataType, DatalogParameterType.DataType);
            // Only the On_Off multiplexer type writes multiplexed=1. Every other type writes
            // multiplexed=0 and no multiplexer details.
            switch (node.MultiplexerType)
            {
                // Signal can be included or not, regardless of a multiplexer.
                // This behaviour also determines the MUX_ON_OFF configuration property.
                case MultiplexerType.On_Off:
                    // With no explicit multiplexer values, the bit offset, bit length and mux code
                    // are derived from the node's filter list. The format is then fixed to intel.
                    if (node.MultiplexerValues.Count == 0)
                    {
                        int bitoffset;
                        uint bitlength;
                        uint muxcode;
                        Signal.EvaluateMultiplexParameter(node.FilterList, out bitoffset, out bitlength, out muxcode);
                        iw.WriteParameter("multiplexed", 1, DatalogParameterType.Integer);
                        iw.WriteParameter("multiplexvalue", muxcode, DatalogParameterType.Integer);
                        iw.WriteParameter("multiplexformat", "intel", DatalogParameterType.StringWithoutInvComma);
                        iw.WriteParameter("multiplexbitoffset", bitoffset, DatalogParameterType.Integer);
                        iw.WriteParameter("multiplexbitlength", bitlength, DatalogParameterType.Integer);
                    }
                    else
                    {
                        iw.WriteParameter("multiplexed", 1, DatalogParameterType.Integer);
                        // Writes a separate multiplexvalue parameter for each listed value, so the
                        // key can repeat within one entry.
                        foreach (uint i in node.MultiplexerValues)
                        {
                            iw.WriteParameter("multiplexvalue", i, DatalogParameterType.Integer);
                        }
                        iw.WriteParameter("multiplexformat", this.GetDatalogByteOrderName(node.MultiplexerByteOrder), DatalogParameterType.StringWithoutInvComma);

                        iw.WriteParameter("multiplexbitoffset", node.MultiplexerStartBit, DatalogParameterType.Integer);
                        iw.WriteParameter("multiplexbitlength", node.MultiplexerBitCount, DatalogParameterType.Integer);
                    }
                    break;
                // The signal is not multiplexed either
                default:
                    iw.WriteParameter("multiplexed", 0, DatalogParameterType.Integer);
                    break;
            }

            iw.WriteParameter("bitmask", node.BitMask, DatalogParameterType.Ulong);
            // A negative UpdateBitPosition means the signal has no update bit, and the parameter
            // is left out.
            if (node.UpdateBitPosition >= 0)
            {
                iw.WriteParameter("updatebitbitoffset", node.UpdateBitPosition, DatalogParameterType.Integer);
            }

            this.DoExportTimeout(iw, malNode);
            Signal.DoExportPersistence(malNode, iw);

            // Passes the node itself as the value, not a number or a name.
            iw.WriteParameter("signalnumber", malNode, DatalogParameterType.StringWithoutInvComma);

            // New for cyclic channels
            if (node.Cyclic)
            {
                // The expected update rate is written only for cyclic signals and is taken from
                // the node's sample rate.
                iw.WriteParameter("expected_updaterate", this.MalNode.SampleRate, DatalogParameterType.Double);
            }

            if (this.ShouldDecimalPlacesBeWritten())
            {
                iw.WriteParameter("decimal_places", this.GetDecimalPlaces(), DatalogParameterType.Integer);
            }

            this.DoExportValidRanges(iw);
            this.DoExportSignalCheckSettings(iw);

            //* write the entire cycle list
            if (node.CycleList.Count > 0)
            {
                iw.WriteOpenTag("flexraycycles");
                // Each cycle gets its own nested tag holding its repetition as the divisor and its
                // base cycle as the modulus.
                foreach (IMalSignalFlexRayMultiCycle cycle in node.CycleList)
                {
                    iw.WriteOpenTag("flexraycycle");
                    iw.WriteParameter("flexraycyclediv", cycle.CycleRepetition, DatalogParameterType.Integer);
                    iw.WriteParameter("flexraycyclemod", cycle.BaseCycle, DatalogParameterType.Integer);
                    iw.WriteCloseTag("flexraycycle");
                }
                iw.WriteCloseTag("flexraycycles");
            }

            // The conversion method is written last, just before the entry is closed.
            Signal.DoExportCompuMethod(this.MalNode, iw);
            iw.WriteCloseTag("flexray");
            return string.Empty;
        }

    }
}
