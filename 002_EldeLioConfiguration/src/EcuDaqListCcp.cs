/*
 * Writes the node's DAQ list as a daqlist element of the datalogger configuration: list number,
 * event, CAN identifier, first PID, list length and expected update rate. Trigger settings go
 * between the extid and first_pid parameters.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio {
    public class EcuDaqListCcp : EcuDaqListBase {

        /// <summary>
        /// Generates lines for EcuCcpDaqList-Element for datalogger-configfile
        /// </summary>
        /// <param name="iw">The object which will be written to</param>
        /// <returns>Empty string</returns>
        public override string DoExport(DatalogConfigurationWriter iw) {
            // When CanExport fails nothing is written; the returned string is empty either way.
            if (!CanExport()) {
                return string.Empty;
            }
            iw.WriteOpenTag("daqlist");
            iw.WriteParameter("name", MalNode.Name);
            iw.WriteParameter("source", MalNode);
            iw.WriteParameter("daqlistnum", ((IMalDaqListCcp) MalNode).ListNumber, DatalogParameterType.Integer);
            iw.WriteParameter("eventchnum", ((IMalDaqListCcp) MalNode).EventNumber, DatalogParameterType.Integer);
            iw.WriteParameter("dto", ((IMalDaqListCcp)MalNode).CanId, DatalogParameterType.CanIdDec);
            // extid is 1 when bit 31 of CanId is set, so 0x80000123 gives 1 and 0x123 gives 0; dto
            // above receives the full CanId.
            iw.WriteParameter("extid", ((((IMalDaqListCcp) MalNode).CanId & 0x80000000) == 0x80000000)? 1 : 0, DatalogParameterType.Integer);
            DoExportTriggerConfig(iw);
            iw.WriteParameter("first_pid", ((IMalDaqListCcp) MalNode).FirstPid, DatalogParameterType.Integer);
            iw.WriteParameter("num_odt", ((IMalDaqListCcp)MalNode).ListLength, DatalogParameterType.Integer);
            iw.WriteParameter("expected_updaterate", MalNode.SampleRate, DatalogParameterType.Double);
            iw.WriteCloseTag("daqlist");

            return string.Empty;
        }
    }
}
