/*
 * Validates and exports UDS diagnostic stations into a datalog configuration. CheckConfiguration
 * combines the base checks with a system-wide rule that every active UDS station uses one
 * addressing mode. DoExportStations writes a single "uds" block, taking the addressing from the
 * first exportable node, and then calls DoExport for each station. DoExport writes the station's
 * CAN IDs, FD flags and bus reference, and first runs PrepareDddiExport. PrepareDddiExport fills
 * DddiList, which DoExport writes and TryGetLocalId later searches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using EldeLio.Configuration.Properties;

namespace EldeLio
{
    public class EcuProtocolUds : EcuProtocolStationBase, ILicensedFeature, ISignalEngineStation
    {

        /// <summary>
        /// DoExportStations only picks up nodes whose TypeName is one of these two.
        /// </summary>
        private static readonly string[] StationTypeNames =
            {
                "CanProtocolUds",
                "CanFdProtocolUds"
            };

        public string LicenceIdentifier => "PROT_UDS";
        public string StationName => MalNode.ParentMalNode.Name;
        public IMalNode StationNode => MalNode.ParentMalNode;

        /// <summary>
        /// Collects every active node in the system whose extension is an EcuProtocolUds and
        /// compares each AddressingMode with the first one's. The error flag is true only if at
        /// least one differs. With no active UDS stations it returns Ok without calling
        /// ManageErrorStatus.
        /// </summary>
        public ConfigurationState CheckStationAddressingMode()
        {
            var state = ConfigurationState.Ok;

            var udsStations =
                Connector.GetAllISignalEngineStationNodesOfSystem(MalNode.MalSystem).
                    Where(station => station.Extension is EcuProtocolUds && station.Active).
                    ToList();

            if (udsStations.Count <= 0)
            {
                return ConfigurationState.Ok;
            }

            // The node itself is cast to IMalProtocolUds; its extension is only tested for the
            // EcuProtocolUds type.
            var addressingMode = ((IMalProtocolUds)udsStations[0]).AddressingMode;

            var error = udsStations.Any(x => ((IMalProtocolUds)x).AddressingMode != addressingMode);
            state |= ManageErrorStatus(LoggerObject.UniqueStatusId.ErrorStationAddressingModeMustBeSame,
                Resources.ErrorStationAddressingModeMustBeSame, error);

            return state;
        }

        /// <summary>
        /// The flags are OR-combined, so a non-Ok result from either check carries into the result.
        /// </summary>
        public override ConfigurationState CheckConfiguration()
        {
            return ConfigurationState.Ok |
                   base.CheckConfiguration() |
                   CheckStationAddressingMode();
        }

        /// <summary>
        /// Each early exit writes nothing and returns string.Empty. Every path returns
        /// string.Empty; the output goes only to the writer. DddiList is rebuilt here before the
        /// dddi tags are written.
        /// </summary>
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
            {
                return string.Empty;
            }

            var canConnectorNode = GetAncestorWithExtensionType(typeof(ConnectorCan));
            if (canConnectorNode == null)
            {
                return string.Empty;
            }

            var udsProtocol = MalNode as IMalProtocolUds;
            if (udsProtocol == null)
            {
                return string.Empty;
            }

            MalNode.SetCurrentOperation(Resources.CurrentOperationExportingUds);

            iw.WriteOpenTag("station");

            iw.WriteParameter("name", MalNode.ParentMalNode.Name, DatalogParameterType.String);
            // Mode 0 writes the tester request/response pair. Mode 1 writes only the ECU address.
            // Any other value writes no ID parameters.
            switch (udsProtocol.AddressingMode)
            {
                case 0:
                    iw.WriteParameter("request_id", udsProtocol.TesterTxCanID, DatalogParameterType.CanId);
                    iw.WriteParameter("response_id", udsProtocol.TesterRxCanID, DatalogParameterType.CanId);
                    // Bit 31 marks an extended ID, and a set bit in either ID turns it on. For
                    // example, Tx 0x80000123 with Rx 0x123 gives extid true.
                    iw.WriteParameter("extid",
                        ((udsProtocol.TesterTxCanID | udsProtocol.TesterRxCanID) & 0x80000000) == 0x80000000,
                        DatalogParameterType.Bool);
                    break;
                case 1:
                    iw.WriteParameter("ecu_address", udsProtocol.EcuAddr, DatalogParameterType.CanId);
                    iw.WriteParameter("extid", (udsProtocol.EcuAddr & 0x80000000) == 0x80000000,
                        DatalogParameterType.Bool);
                    break;
            }
            // The object three levels above this protocol node is checked for CAN FD; if it isn't
            // an FD connector, only fdf=false is written and brs is omitted.
            var datarateFd = MalNode.ParentMalNode.ParentMalNode.ParentMalNode as IMalConnectorCanFd;
            if (datarateFd == null)
            {
                iw.WriteParameter("fdf", false, DatalogParameterType.Bool);
            }
            else
            {
                iw.WriteParameter("fdf", true, DatalogParameterType.Bool);
                // Bit-rate switching is reported when the data-phase rate differs from the nominal
                // rate. For example, 2000000 vs 500000 gives brs true, while equal values give
                // false.
                iw.WriteParameter("brs", !(Convert.ToInt64(datarateFd.DataRate) == Convert.ToInt64(datarateFd.BaudRate)),
                    DatalogParameterType.Bool);
            }

            PrepareDddiExport();

            foreach (var dddi in DddiList)
            {
                dddi.DoExport(iw);
            }

            iw.WriteOpenTag("bus");
            iw.WriteParameter("bustype", "can", DatalogParameterType.StringWithoutInvComma);

            // The system setting decides whether the bus is referenced by connector name or by
            // channel number.
            if (GetSystem().ReferenceViaAlias)
            {
                iw.WriteParameter("chalias", canConnectorNode.Name, DatalogParameterType.String);
            }
            else
            {
                iw.WriteParameter("chnum", ((Connector)canConnectorNode.Extension).ChannelNumber,
                    DatalogParameterType.Ushort);
            }

            iw.WriteCloseTag("bus");
            iw.WriteCloseTag("station");
            return string.Empty;
        }

        /// <summary>
        /// Writes nothing unless at least one exportable UDS node exists. The shared addressing
        /// block comes from the first node only, which relies on CheckStationAddressingMode keeping
        /// all active stations alike.
        /// </summary>
        public static void DoExportStations(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            var udsNodes = nodes.Where(x => StationTypeNames.Contains(x.TypeName) && x.Extension is EcuProtocolUds &&
                                            ((EcuProtocolUds)x.Extension).CanExport()).ToList();

            if (udsNodes.Count <= 0)
            {
                return;
            }


            // The first node itself must implement IMalProtocolUds; otherwise nothing is written,
            // not even the stations.
            if (!(udsNodes[0] is IMalProtocolUds udsProtocol))
            {
                return;
            }

            iw.WriteOpenTag("uds");
            // In extended mode the first node's TesterTxCanID is written as base_address together
            // with its tester address. Normal mode writes only the mode name.
            switch (udsProtocol.AddressingMode)
            {
                case 0:
                    iw.WriteParameter("addressing", "normal", DatalogParameterType.StringWithoutInvComma);
                    break;
                case 1:
                    iw.WriteParameter("addressing", "extended", DatalogParameterType.StringWithoutInvComma);
                    iw.WriteParameter("base_address", udsProtocol.TesterTxCanID, DatalogParameterType.CanId);
                    iw.WriteParameter("tester_address", udsProtocol.TesterAddr, DatalogParameterType.CanId);
                    break;
            }

            foreach (var station in udsNodes)
            {
                ((EcuProtocolUds)station.Extension).DoExport(iw);
            }

            iw.WriteCloseTag("uds");
        }

        /// <summary>
        /// Treats values as equal when they differ by less than 0.001, so 10.0 and 10.0005 match
        /// but 10.0 and 10.002 do not.
        /// </summary>
        private static bool Equals3DigitPrecision(double left, double right)
        {
            return Math.Abs(left - right) < 0.001;
        }

        /// <summary>
        /// One dynamically defined identifier: a group of signals that share sample rate, trigger
        /// mode, start/stop triggers and post time, with the local ID they are exported under.
        /// </summary>
        public class Dddi
        {
            public List<IMalNode> Signals;
            public double SampleRate { get; set; }
            public TriggerConfigMode TriggerMode { get; set; }
            public string StartTrigger { get; set; }
            public string StopTrigger { get; set; }
            public double PostTime { get; set; }
            public uint LocalId { get; set; }

            public Dddi()
            {
                Signals = new List<IMalNode>();
            }

            public void DoExport(DatalogConfigurationWriter iw)
            {
                iw.WriteOpenTag("dddi");
                iw.WriteParameter("id", LocalId, DatalogParameterType.Uint);
                // Start/stop mode writes both triggers and post time. Inverted-stop mode writes
                // only start and post time. Continuous mode, and any mode not listed, writes no
                // trigger parameters.
                switch (TriggerMode)
                {
                    case TriggerConfigMode.StartAndStopTrigger:
                        iw.WriteParameter("start", StartTrigger, DatalogParameterType.String);
                        iw.WriteParameter("stop", StopTrigger, DatalogParameterType.String);
                        iw.WriteParameter("posttime", PostTime, DatalogParameterType.Milliseconds);
                        break;
                    case TriggerConfigMode.StartIsInvertedStop:
                        iw.WriteParameter("start", StartTrigger, DatalogParameterType.String);
                        iw.WriteParameter("posttime", PostTime, DatalogParameterType.Milliseconds);
                        break;
                    case TriggerConfigMode.ContinuousAcquisition:
                        break;
                }

                iw.WriteParameter("acquisition_mode", "discrete", DatalogParameterType.StringWithoutInvComma);
                iw.WriteParameter("updaterate", SampleRate, DatalogParameterType.Integer);
                iw.WriteCloseTag("dddi");
            }
        }

        /// <summary>
        /// Filled by PrepareDddiExport and null until it first runs; TryGetLocalId reads whatever
        /// the last run left.
        /// </summary>
        public List<Dddi> DddiList;

        /// <summary>
        /// Rebuilds DddiList from the node's active DDDI channels. The list is emptied first, so
        /// each early return leaves it empty rather than stale. MaxDynamicallyDefinableLocalIds
        /// serves both as the group limit and as the per-group signal limit.
        /// </summary>
        public void PrepareDddiExport()
        {
            if (DddiList == null)
            {
                DddiList = new List<Dddi>();
            }
            else
            {
                DddiList.Clear();
            }

            if (!(MalNode is IMalProtocolUds malProtocol))
            {
                return;
            }

            if (malProtocol.MaxDynamicallyDefinableLocalIds <= 0)
            {
                return;
            }

            var signalsWithDddi = MalNode.GetActiveChannelList().Where(x => x.Extension is UdsChannel &&
                                                                            ((UdsChannel)x.Extension).IsDddiSignal).ToList();
            if (signalsWithDddi.Count <= 0)
            {
                return;
            }

            // Local IDs are handed out consecutively from the first definable ID, in the order
            // groups are created, including groups created by splitting.
            var dddiId = malProtocol.FirstDynamicallyDefinableLocalId;
            foreach (var signal in signalsWithDddi)
            {
                // A signal joins the first existing group with matching settings; the rate and
                // post time are compared to three decimals.
                var found = DddiList.Find(x => Equals3DigitPrecision(x.SampleRate, signal.SampleRate) &&
                                               x.TriggerMode == ((UdsChannel)signal.Extension).Mode &&
                                               x.StartTrigger == ((UdsChannel)signal.Extension).StartTrigger &&
                                               x.StopTrigger == ((UdsChannel)signal.Extension).StopTrigger &&
                                               Equals3DigitPrecision(x.PostTime, ((UdsChannel)signal.Extension).PostTime));
                if (found != null)
                {
                    found.Signals.Add(signal);
                    continue;
                }

                // Once the group limit is reached, a signal with new settings is skipped and gets
                // no local ID.
                if (DddiList.Count >= malProtocol.MaxDynamicallyDefinableLocalIds)
                {
                    continue;
                }

                var tmp = new Dddi
                {
                    SampleRate = signal.SampleRate,
                    TriggerMode = ((UdsChannel)signal.Extension).Mode,
                    StartTrigger = ((UdsChannel)signal.Extension).StartTrigger,
                    StopTrigger = ((UdsChannel)signal.Extension).StopTrigger,
                    PostTime = ((UdsChannel)signal.Extension).PostTime,
                    LocalId = dddiId,
                };
                tmp.Signals.Add(signal);
                DddiList.Add(tmp);
                dddiId++;
            }

            // While group slots remain, the first oversized group hands every signal past the
            // limit to a new group with identical settings. For example, with limit 2 and one
            // group of 5, the new group takes signals 2 to 4 and the old keeps 2; the count then
            // reaches 2 and the loop stops.
            while (DddiList.Count < malProtocol.MaxDynamicallyDefinableLocalIds)
            {
                var tobeSplit = DddiList.Find(x => x.Signals.Count > malProtocol.MaxDynamicallyDefinableLocalIds);
                if (tobeSplit == null)
                {
                    break;
                }

                var tmp = new Dddi
                {
                    SampleRate = tobeSplit.SampleRate,
                    TriggerMode = tobeSplit.TriggerMode,
                    StartTrigger = tobeSplit.StartTrigger,
                    StopTrigger = tobeSplit.StopTrigger,
                    PostTime = tobeSplit.PostTime,
                    LocalId = dddiId,
                };
                tmp.Signals.AddRange(tobeSplit.Signals.
                    GetRange((int)malProtocol.MaxDynamicallyDefinableLocalIds,
                        tobeSplit.Signals.Count - (int)malProtocol.MaxDynamicallyDefinableLocalIds));
                DddiList.Add(tmp);
                tobeSplit.Signals.RemoveRange((int)malProtocol.MaxDynamicallyDefinableLocalIds,
                    tobeSplit.Signals.Count - (int)malProtocol.MaxDynamicallyDefinableLocalIds);
                dddiId++;
            }

            // Any group still over the limit is cut down. In the example above, the new group of 3
            // loses its last signal, which then has no local ID.
            foreach (var dddi in DddiList)
            {
                if (malProtocol.MaxDynamicallyDefinableLocalIds < dddi.Signals.Count)
                {
                    dddi.Signals.RemoveRange((int)malProtocol.MaxDynamicallyDefinableLocalIds, dddi.Signals.Count -
                                                                                               (int)malProtocol.
                                                                                                   MaxDynamicallyDefinableLocalIds);
                }
            }
        }

        /// <summary>
        /// Finds the group containing the given node and returns its ID. It returns false with 0 if
        /// DddiList was never built or the node was skipped or trimmed.
        /// </summary>
        public bool TryGetLocalId(IMalNode malNode, out uint localId)
        {
            if (DddiList != null)
            {
                foreach (var dddi in DddiList)
                {
                    if (dddi.Signals.Contains(malNode))
                    {
                        localId = dddi.LocalId;
                        return true;
                    }
                }
            }
            localId = 0;
            return false;
        }
    }
}
