/*
 * Each runstate message node maps its type name to a Runstate.MessageParamName. It takes its
 * displayed CAN ID from the parent Runstate's base ID plus that kind's offset, and exports its
 * active flag as a Bool parameter named after the enum member.
 */
namespace EldeLio
{
    public class RunstateMessage : LoggerObjectWithDeleteProtection
    {
        public Runstate.MessageParamName ParameterName
        {
            get
            {
                // A type name not listed here gives None, which Runstate.GetIdOffset maps to
                // uint.MaxValue.
                switch (MalNode.TypeName)
                {
                    case "RunstateMessageSendMeasDelay":
                        return Runstate.MessageParamName.send_meas_delay;
                    case "RunstateMessageSendMeasTimeUSec":
                        return Runstate.MessageParamName.send_meastime_usec;
                    case "RunstateMessageSendRealTimeFormatted":
                        return Runstate.MessageParamName.send_realtime_formatted;
                    case "RunstateMessageSendRealTimeSec":
                        return Runstate.MessageParamName.send_realtime_sec;
                    case "RunstateMessageSendRealTimeUSec":
                        return Runstate.MessageParamName.send_realtime_usec;
                    case "RunstateMessageSendSystemState":
                        return Runstate.MessageParamName.send_system_state;
                    case "RunstateMessageSendTransferState":
                        return Runstate.MessageParamName.send_transfer_state;
                    case "RunstateMessageSendVersions":
                        return Runstate.MessageParamName.send_versions;
                    default:
                        return Runstate.MessageParamName.None;
                }
            }
        }

        public string CanIdString
        {
            // Requires the parent extension to be a Runstate. Example: base 0x100 with
            // send_realtime_formatted gives "0x104".
            get { return ((Runstate)MalNode.ParentExtension).GetMessageCanIdAsHexString(ParameterName); }
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            // Writes, for example, send_realtime_sec=false for an inactive message, so all eight
            // kinds appear in the parent's sendrunstate block.
            iw.WriteParameter(ParameterName.ToString(), MalNode.Active, DatalogParameterType.Bool);
            return string.Empty;
        }
    }
}
