/*
 * Describes one bus statistic channel, such as error, message, load, state or link counters, and
 * turns its node type name into a display base name, an exported subtype and, for state-like
 * signals, a verbal table. InitAfterUserCreate runs after the user creates the node: it prefixes
 * the name with the nearest connector ancestor's name, runs base initialization, and then attaches
 * value-to-text tables. DoExport later writes the channel as an internal element, taking the bus
 * type and channel number from the node two levels up, the same node NamespacePath uses. Type
 * names not listed in the mappings give empty base names and subtypes rather than an error.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Types;
using System.ComponentModel;
using Properties = EldeLio.Configuration.Properties;

namespace EldeLio
{
    public class BusStatisticSignal : SignalNamespace, ISupportSubConfig
    {
        /// <summary>
        /// Returns false, so bus statistic channels are treated as having no timeout setting.
        /// </summary>
        public override bool SupportsTimeout() => false;

        /// <summary>
        /// Built only when namespaces are enabled and the grandparent node exists. For a
        /// grandparent named CAN1 the result is 'CAN1'::'STATISTIC', with the quotes as part of the
        /// value; otherwise it is an empty string.
        /// </summary>
        public override string NamespacePath => Option_UseNamespace && MalNode.ParentMalNode?.ParentMalNode != null ? "'" + MalNode.ParentMalNode.ParentMalNode.Name + "'::'STATISTIC'" : string.Empty;

        /// <summary>
        /// Read-only in property grids. Maps each known node type name to a localized base name
        /// from the resource table.
        /// </summary>
        [ReadOnly(true)]
        public string BaseName
        {
            get
            {
                switch (MalNode.TypeName)
                {
                    case "BusStatisticSignalAbsError":
                        return Properties.SignalBaseNames.BusStatisticSignalAbsError;
                    case "BusStatisticSignalAbsMsg":
                        return Properties.SignalBaseNames.BusStatisticSignalAbsMsg;
                    case "BusStatisticSignalAbsNormalExt":
                        return Properties.SignalBaseNames.BusStatisticSignalAbsNormalExt;
                    case "BusStatisticSignalAbsNormalStd":
                        return Properties.SignalBaseNames.BusStatisticSignalAbsNormalStd;
                    case "BusStatisticSignalAbsRemoteExt":
                        return Properties.SignalBaseNames.BusStatisticSignalAbsRemoteExt;
                    case "BusStatisticSignalAbsRemoteStd":
                        return Properties.SignalBaseNames.BusStatisticSignalAbsRemoteStd;
                    case "BusStatisticSignalLoad":
                        return Properties.SignalBaseNames.BusStatisticSignalLoad;
                    case "BusStatisticSignalRateError":
                        return Properties.SignalBaseNames.BusStatisticSignalRateError;
                    case "BusStatisticSignalRateMsg":
                        return Properties.SignalBaseNames.BusStatisticSignalRateMsg;
                    case "BusStatisticSignalRateNormalExt":
                        return Properties.SignalBaseNames.BusStatisticSignalRateNormalExt;
                    case "BusStatisticSignalRateNormalStd":
                        return Properties.SignalBaseNames.BusStatisticSignalRateNormalStd;
                    case "BusStatisticSignalRateRemoteExt":
                        return Properties.SignalBaseNames.BusStatisticSignalRateRemoteExt;
                    case "BusStatisticSignalRateRemoteStd":
                        return Properties.SignalBaseNames.BusStatisticSignalRateRemoteStd;
                    case "BusStatisticSignalState":
                        return Properties.SignalBaseNames.BusStatisticSignalState;
                    // The FlexRay state signal shares the plain state base name, so the two show
                    // the same base name and differ only in their verbal tables.
                    case "BusStatisticSignalStateFlexRay":
                        return Properties.SignalBaseNames.BusStatisticSignalState;
                    case "BusStatisticSignalAbsBytes":
                        return Properties.SignalBaseNames.BusStatisticSignalAbsBytes;
                    case "BusStatisticSignalAbsDynamic":
                        return Properties.SignalBaseNames.BusStatisticSignalAbsDynamic;
                    case "BusStatisticSignalAbsNull":
                        return Properties.SignalBaseNames.BusStatisticSignalAbsNull;
                    case "BusStatisticSignalAbsPackets":
                        return Properties.SignalBaseNames.BusStatisticSignalAbsPackets;
                    case "BusStatisticSignalAbsStatic":
                        return Properties.SignalBaseNames.BusStatisticSignalAbsStatic;
                    case "BusStatisticSignalDuplexMode":
                        return Properties.SignalBaseNames.BusStatisticSignalDuplexMode;
                    case "BusStatisticSignalLinkSpeed":
                        return Properties.SignalBaseNames.BusStatisticSignalLinkSpeed;
                    case "BusStatisticSignalLinkUp":
                        return Properties.SignalBaseNames.BusStatisticSignalLinkUp;
                    case "BusStatisticSignalRateBytes":
                        return Properties.SignalBaseNames.BusStatisticSignalRateBytes;
                    case "BusStatisticSignalRateDynamic":
                        return Properties.SignalBaseNames.BusStatisticSignalRateDynamic;
                    case "BusStatisticSignalRateNull":
                        return Properties.SignalBaseNames.BusStatisticSignalRateNull;
                    case "BusStatisticSignalRatePackets":
                        return Properties.SignalBaseNames.BusStatisticSignalRatePackets;
                    case "BusStatisticSignalRateStatic":
                        return Properties.SignalBaseNames.BusStatisticSignalRateStatic;
                    // Type names not listed here give an empty base name.
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Constant tag written to the type parameter of every exported bus statistic signal.
        /// </summary>
        protected string Type => "busstatistic";

        /// <summary>
        /// Maps the node type name to the keyword written as the subtype on export, which tells
        /// which statistic the channel carries.
        /// </summary>
        protected string SubType
        {
            get
            {
                switch (MalNode.TypeName)
                {
                    case "BusStatisticSignalAbsError":
                        return "abs_error";
                    case "BusStatisticSignalAbsMsg":
                        return "abs_msg";
                    case "BusStatisticSignalAbsNormalExt":
                        return "abs_normal_ext";
                    case "BusStatisticSignalAbsNormalStd":
                        return "abs_normal_std";
                    case "BusStatisticSignalAbsRemoteExt":
                        return "abs_remote_ext";
                    case "BusStatisticSignalAbsRemoteStd":
                        return "abs_remote_std";
                    case "BusStatisticSignalLoad":
                        return "load";
                    case "BusStatisticSignalRateError":
                        return "rate_error";
                    case "BusStatisticSignalRateMsg":
                        return "rate_msg";
                    case "BusStatisticSignalRateNormalExt":
                        return "rate_normal_ext";
                    case "BusStatisticSignalRateNormalStd":
                        return "rate_normal_std";
                    case "BusStatisticSignalRateRemoteExt":
                        return "rate_remote_ext";
                    case "BusStatisticSignalRateRemoteStd":
                        return "rate_remote_std";
                    case "BusStatisticSignalState":
                        return "state";
                    // Both state type names export the same state subtype.
                    case "BusStatisticSignalStateFlexRay":
                        return "state";
                    case "BusStatisticSignalAbsBytes":
                        return "abs_bytes";
                    case "BusStatisticSignalAbsDynamic":
                        return "abs_dynamic";
                    case "BusStatisticSignalAbsNull":
                        return "abs_null";
                    // Packet counters export under the message subtypes, so AbsPackets writes
                    // abs_msg and RatePackets writes rate_msg.
                    case "BusStatisticSignalAbsPackets":
                        return "abs_msg";
                    case "BusStatisticSignalAbsStatic":
                        return "abs_static";
                    case "BusStatisticSignalDuplexMode":
                        return "duplex_mode";
                    case "BusStatisticSignalLinkSpeed":
                        return "link_speed";
                    case "BusStatisticSignalLinkUp":
                        return "link_up";
                    case "BusStatisticSignalRateBytes":
                        return "rate_bytes";
                    case "BusStatisticSignalRateDynamic":
                        return "rate_dynamic";
                    case "BusStatisticSignalRateNull":
                        return "rate_null";
                    case "BusStatisticSignalRatePackets":
                        return "rate_msg";
                    case "BusStatisticSignalRateStatic":
                        return "rate_static";
                    // An unknown type name exports an empty subtype.
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Order matters: the rename comes first, then base initialization, then the verbal table
        /// for state-like types.
        /// </summary>
        public override void InitAfterUserCreate()
        {
            // Looks for the nearest Connector ancestor; without one the node keeps its name.
            IMalNode parent = GetAncestorWithExtensionType(typeof(Connector));
            if (parent != null)
            {
                // The flag is raised only around the assignment and cleared right after, so only
                // this rename is marked as programmatic.
                ProgrammaticNodeNameChange = true;
                MalNode.Name = parent.Name + " " + MalNode;
                ProgrammaticNodeNameChange = false;
            }

            // Base initialization runs after the rename, so it sees the connector-prefixed name.
            base.InitAfterUserCreate();

            IMalChannel mathChannel = MalNode as IMalChannel;

            // Nodes that are not channels get no verbal table and leave here.
            if (mathChannel == null)
            {
                return;
            }

            // State has to be converted from an integer value to a describing string
            if (MalNode.TypeName == "BusStatisticSignalStateFlexRay")
            {
                // Each point maps one raw value to itself with a text, so a raw 4 displays the
                // halt text. Values with no point, such as 6 to 14 or 20 to 31, have no text
                // entry.
                mathChannel.TransformationMode = CALVETIX.Shared.Types.TransformationMode.VerbalTable;
                mathChannel.AddVerbalTablePoint(0, 0, Properties.Resources.VTabDefaultConfig);
                mathChannel.AddVerbalTablePoint(1, 1, Properties.Resources.VTabReady);
                mathChannel.AddVerbalTablePoint(2, 2, Properties.Resources.VTabNormalActive);
                mathChannel.AddVerbalTablePoint(3, 3, Properties.Resources.VTabNormalPassive);
                mathChannel.AddVerbalTablePoint(4, 4, Properties.Resources.VTabHalt);
                mathChannel.AddVerbalTablePoint(5, 5, Properties.Resources.VTabMonitorMode);
                mathChannel.AddVerbalTablePoint(15, 15, Properties.Resources.VTabConfig);
                mathChannel.AddVerbalTablePoint(16, 16, Properties.Resources.VTabWakeupStandby);
                mathChannel.AddVerbalTablePoint(17, 17, Properties.Resources.VTabWakeupListen);
                mathChannel.AddVerbalTablePoint(18, 18, Properties.Resources.VTabWakeupSend);
                mathChannel.AddVerbalTablePoint(19, 19, Properties.Resources.VTabWakeupDetect);
                mathChannel.AddVerbalTablePoint(32, 32, Properties.Resources.VTabStartupPrepare);
                mathChannel.AddVerbalTablePoint(33, 33, Properties.Resources.VTabColdstartListen);
                mathChannel.AddVerbalTablePoint(34, 34, Properties.Resources.VTabColdstartCollisionResolution);
                mathChannel.AddVerbalTablePoint(35, 35, Properties.Resources.VTabColdstartConsistencyCheck);
                mathChannel.AddVerbalTablePoint(36, 36, Properties.Resources.VTabColdstartGap);
                mathChannel.AddVerbalTablePoint(37, 37, Properties.Resources.VTabColdstartJoin);
                mathChannel.AddVerbalTablePoint(38, 38, Properties.Resources.VTabIntegrationColdstartCheck);
                mathChannel.AddVerbalTablePoint(39, 39, Properties.Resources.VTabIntegrationListen);
                mathChannel.AddVerbalTablePoint(40, 40, Properties.Resources.VTabIntegrationConsistencyCheck);
                mathChannel.AddVerbalTablePoint(41, 41, Properties.Resources.VTabInitializeSchedule);
                mathChannel.AddVerbalTablePoint(42, 42, Properties.Resources.VTabAbortStartup);
                mathChannel.AddVerbalTablePoint(43, 43, Properties.Resources.VTabStartupSuccess);
            }
            else if (MalNode.TypeName == "BusStatisticSignalState")
            {
                // Only the values 1 to 3 have texts here; a raw 0 has no entry.
                mathChannel.TransformationMode = CALVETIX.Shared.Types.TransformationMode.VerbalTable;
                mathChannel.AddVerbalTablePoint(1, 1, Properties.Resources.VTabOn);
                mathChannel.AddVerbalTablePoint(2, 2, Properties.Resources.VTabWarning);
                mathChannel.AddVerbalTablePoint(3, 3, Properties.Resources.VTabOff);
            }
            else if (MalNode.TypeName == "BusStatisticSignalLinkUp")
            {
                // The link state is two-valued: 0 shows the link-down text and 1 shows the link-up
                // text.
                mathChannel.TransformationMode = CALVETIX.Shared.Types.TransformationMode.VerbalTable;
                mathChannel.AddVerbalTablePoint(0, 0, Properties.Resources.VTabLinkDown);
                mathChannel.AddVerbalTablePoint(1, 1, Properties.Resources.VTabLinkUp);
            }
        }

        /// <summary>
        /// Writes one internal element straight to the writer and always returns an empty string.
        /// Name, comment, special task and signal number come from the malNode argument. Namespace,
        /// bus type, channel number and computation method come from this object's own MalNode.
        /// </summary>
        public override string DoExport(DatalogConfigurationWriter iw, IMalNode malNode)
        {
            // Signals that cannot export write nothing, not even the element tags.
            if (!CanExport())
            {
                return string.Empty;
            }
            // Updates the progress text shown while exporting.
            MalNode.SetCurrentOperation(Properties.Resources.CurrentOperationExportingInternalSignals);

            iw.WriteOpenTag("internal");
            iw.WriteParameter("name", malNode.Name, DatalogParameterType.String);
            // Written without added inverted commas because NamespacePath already quotes its
            // parts.
            iw.WriteParameter("namespace", NamespacePath, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("desc", malNode.Comment, DatalogParameterType.String);
            iw.WriteParameter("special", GetSpecialTaskAsString(malNode), DatalogParameterType.String);
            iw.WriteParameter("source", Source, DatalogParameterType.String);
            iw.WriteParameter("type", Type, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("subtype", SubType, DatalogParameterType.StringWithoutInvComma);

            // Bustype
            IMalNode busTypeNode = MalNode.ParentMalNode.ParentMalNode;
            if (busTypeNode != null && busTypeNode.Extension is IBusType)
            {
                iw.WriteParameter("bustype", ((IBusType)busTypeNode.Extension).BusType, DatalogParameterType.StringWithoutInvComma);
                // The channel number is the bus node's num parameter, with 1 passed as the default
                // value.
                iw.WriteParameter("chnum", (ushort)busTypeNode.ReadParameterValue("num", (ushort)1), DatalogParameterType.Ushort);
            }

            // Persistence settings are written before decimal places and signal number, which
            // keeps the element's parameter order.
            Signal.DoExportPersistence(malNode, iw);

            // decimal_places is written only when the base class reports that it applies.
            if (ShouldDecimalPlacesBeWritten())
            {
                iw.WriteParameter("decimal_places", GetDecimalPlaces(), DatalogParameterType.Integer);
            }
            iw.WriteParameter("signalnumber", malNode, DatalogParameterType.StringWithoutInvComma);
            // The computation method is written last, just before the closing tag.
            Signal.DoExportCompuMethod(MalNode, iw);

            iw.WriteCloseTag("internal");

            return string.Empty;
        }
    }
}
