/*
 * Runstate configures the runstate messages that the logger sends on a CAN bus. The node's "id"
 * parameter gives a base CAN ID, and each child RunstateMessage kind maps to a fixed offset from
 * that base. CheckConfiguration checks that the base ID is in range. ExportToCanDb writes a
 * DBC-format CAN database file that lists only the active messages, with all message definitions
 * first and all signal comments after them. DoExport writes a "sendrunstate" block into the
 * datalog configuration, followed by one Bool parameter per child. When the node is created under
 * a ConnectorCan ancestor, it turns on acknowledge on that connector.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class Runstate : LoggerObject
    {
        /// <summary>
        /// The member names are written as datalog parameter names by RunstateMessage.DoExport, so
        /// renaming a member changes the exported file. None (value 8) is what
        /// RunstateMessage.ParameterName returns for a type name it does not recognise.
        /// </summary>
        public enum MessageParamName : byte
        {
            send_versions = 0,
            send_meastime_usec = 1,
            send_realtime_usec = 2,
            send_meas_delay = 3,
            send_realtime_sec = 4,
            send_realtime_formatted = 5,
            send_system_state = 6,
            send_transfer_state = 7,
            None
        }


        public override void InitAfterUserCreate()
        {
            // Looks for the nearest ancestor whose extension is a ConnectorCan. If there is none,
            // creating the node changes nothing on any connector.
            var adapter = GetAncestorWithExtensionType(typeof(ConnectorCan));
            if (adapter != null)
            {
                ((IMalConnectorCan)adapter).UseAcknowledge = true;
                adapter.AddStatusInformation(Resources.InformationCanConnectorUseAcknowledge);
            }
        }



        /// <summary>
        /// Offsets run from 0 to 6, so the eight message kinds use seven CAN IDs. send_meas_delay
        /// and send_realtime_sec share offset 3 because WriteCanDb packs both into one 8-byte
        /// frame, at bits 0 and 32. None falls to the default and gets uint.MaxValue.
        /// </summary>
        private static uint GetIdOffset(MessageParamName paramName)
        {
            switch (paramName)
            {
                case MessageParamName.send_versions:
                    return 0;
                case MessageParamName.send_meastime_usec:
                    return 1;
                case MessageParamName.send_realtime_usec:
                    return 2;
                case MessageParamName.send_meas_delay:
                case MessageParamName.send_realtime_sec:
                    return 3;
                case MessageParamName.send_realtime_formatted:
                    return 4;
                case MessageParamName.send_system_state:
                    return 5;
                case MessageParamName.send_transfer_state:
                    return 6;
                default:
                    return uint.MaxValue;
            }
        }


        public string GetMessageCanIdAsHexString(MessageParamName paramName)
        {
            // The result is uppercase hex with no padding. Example: id 0x100 with
            // send_realtime_formatted gives 0x100 + 4 = 0x104, returned as "0x104".
            return ("0x" + (StartingCanId + GetIdOffset(paramName)).ToString("X"));
        }

        private uint ParamId
        {
            get { return (uint)MalNode.GetParameter("id"); }
        }

        private uint StartingCanId
        {
            // Keeps the low 29 bits and drops the top three, which IsExtendedCanId reads as the
            // extended-ID flag. Example: "id" 0x8000_0123 gives a starting ID of 0x123, marked as
            // extended.
            get { return ParamId & 0x1FFF_FFFF; }
        }

        public ConfigurationState CheckRunstateCanId()
        {
            ConfigurationState state = ConfigurationState.Ok;
            // The upper bound leaves room for the highest offset, 6. For extended IDs, 0x1FFF_FFF9
            // + 6 = 0x1FFF_FFFF, the largest 29-bit ID. For standard IDs, 0x7F9 + 6 = 0x7FF, the
            // largest 11-bit ID.
            var maxId = (uint)(IsExtendedCanId(ParamId) ? 0x1FFF_FFF9 : 0x7F9);
            // The valid range is 1 to maxId inclusive, so a base of 0 is an error even though the
            // IDs derived from it would fit.
            var isError = (StartingCanId < 1) || (StartingCanId > maxId);
            // The bounds 1 and maxId are put into the warning text, and the status is raised or
            // cleared according to isError. Its result is ORed into state.
            state |= ManageWarningStatus(UniqueStatusId.WarningCanIdInvalid, string.Format(Resources.WarningRunstateCanIdInvalid, 1, maxId), isError);
            return state;
        }

        public override ConfigurationState CheckConfiguration()
        {
            // The runstate CAN ID range is the only check this node adds.
            return ConfigurationState.Ok | CheckRunstateCanId();
        }

        /// <summary>
        /// Checks that at least one channel is active
        /// </summary>
        /// <returns>Error message or string.Empty</returns>
        public string ValidationBeforeCanDbExport()
        {
            // Looks only at direct children. With no children, Any is false and the warning is
            // returned.
            if (!MalNode.ChildMalNodeList.Any(x => x.Active))
                return Resources.WarningAtLeastOneChannelMustBeSetActive;
            return string.Empty;
        }

        private bool IsMessageActive(MessageParamName paramName)
        {
            // Active is tested first, so the RunstateMessage cast runs only for active children.
            return MalNode.ChildMalNodeList.Any(x => x.Active && ((RunstateMessage)x.Extension).ParameterName == paramName);
        }

        private uint GetMessageCanId(MessageParamName paramName)
        {
            // Numeric form of the same sum as GetMessageCanIdAsHexString. WriteCanDb prints it in
            // decimal.
            return StartingCanId + GetIdOffset(paramName);
        }


        /// <summary>
        /// Exports data to given path
        /// </summary>
        /// <param name="fileName">Path + File name</param>
        /// <returns>Error message or string.Empty</returns>
        public string ExportToCanDb(string fileName)
        {
            // Any failure, including the child-count check, is traced and turned into the single
            // generic export-failed message. An empty string means success.
            try
            {
                // Requires exactly eight children, one for each MessageParamName member other than
                // None.
                if (MalNode.ChildMalNodeList.Count != 8)
                    throw new Exception("Invalid message count");                

                // Deleting the file first matters because FileMode.OpenOrCreate does not truncate.
                // Without the delete, a shorter export would leave the old file's trailing bytes
                // in place.
                if (File.Exists(fileName))
                    File.Delete(fileName);

                // Encoding.UTF8 writes a byte-order mark and encodes the "µ" in the signal
                // comments. Disposing the writer flushes the text before success is reported.
                using (var fs = File.Open(fileName, FileMode.OpenOrCreate, FileAccess.Write))
                using (var writer = new StreamWriter(fs, Encoding.UTF8))
                {
                    WriteCanDb(writer);
                }

                // Reached only after the file has been fully written and closed.
                MalNode.AddStatusInformation(Resources.InformationCanDbExportSuccessful);
                return string.Empty;
            }
            catch (Exception ex)
            {
                MalNode.TraceInformation(ex.ToString());
                return Resources.ErrorCanDbExportFailed;
            }
        }

        private void WriteCanDb(StreamWriter writer)
        {
            // Fixed DBC header: the version line followed by empty BS_ and BU_ sections.
            writer.WriteLine("VERSION \"HIPBNYYYYYYYYYYYYYYYYYYYYYYYYYYY\"");
            writer.WriteLine("BS_:");
            writer.WriteLine("BU_:");
            writer.WriteLine("");
            // Reused for every block; each block recomputes it before writing.
            uint id;
            // Message blocks are written in offset order. In "BO_ <decimal id> <name>: 8
            // LANTAVIO", 8 is the byte length and LANTAVIO is the sending node. In each SG_ line,
            // "start|length@1+" means little-endian unsigned bits, followed by (factor,offset) and
            // [min|max].
            if (IsMessageActive(MessageParamName.send_versions))
            {
                id = GetMessageCanId(MessageParamName.send_versions);
                writer.WriteLine("BO_ " + id + " dL_RS_VERSIONS: 8 LANTAVIO");
                writer.WriteLine("    SG_ dL_RS_VERS_PROTO_MAJOR : 0|8@1+ (1,0) [0|0] \"\" LANTAVIO");
                writer.WriteLine("    SG_ dL_RS_VERS_PROTO_MINOR : 8|8@1+ (1,0) [0|0] \"\" LANTAVIO");
                writer.WriteLine("    SG_ dL_RS_VERS_FIRMW_MAJOR : 16|8@1+ (1,0) [0|0] \"\" LANTAVIO");
                writer.WriteLine("    SG_ dL_RS_VERS_FIRMW_MINOR : 24|8@1+ (1,0) [0|0] \"\" LANTAVIO");
                writer.WriteLine("    SG_ dL_RS_VERS_FIRMW_REV : 32|8@1+ (1,0) [0|0] \"\" LANTAVIO");
                // 24 bits cover bytes 5 to 7 and end exactly at bit 64.
                writer.WriteLine("    SG_ dL_RS_VERS_FIRMW_DEVEL : 40|24@1+ (1,0) [0|0] \"\" LANTAVIO");
                writer.WriteLine("");
            }

            if (IsMessageActive(MessageParamName.send_meastime_usec))
            {
                id = GetMessageCanId(MessageParamName.send_meastime_usec);
                writer.WriteLine("BO_ " + id + " dL_RS_TIME_1: 8 LANTAVIO");
                // One 64-bit signal fills the whole 8-byte frame.
                writer.WriteLine("    SG_ dL_RS_TIME_MEAS_USEC : 0|64@1+ (1,0) [0|0] \"\" LANTAVIO");
                writer.WriteLine("");
            }
            if (IsMessageActive(MessageParamName.send_realtime_usec))
            {
                id = GetMessageCanId(MessageParamName.send_realtime_usec);
                writer.WriteLine("BO_ " + id + " dL_RS_TIME_2: 8 LANTAVIO");
                writer.WriteLine("    SG_ dL_RS_TIME_REAL_USEC : 0|64@1+ (1,0) [0|0] \"\" LANTAVIO");
                writer.WriteLine("");
            }
            // The shared frame is written if either of its two kinds is active, but each signal
            // line only if its own kind is active. Example: with only send_realtime_sec active,
            // the frame holds only REAL_SEC at bit 32.
            if (IsMessageActive(MessageParamName.send_meas_delay) || IsMessageActive(MessageParamName.send_realtime_sec))
            {
                // Uses send_meas_delay's ID, which equals send_realtime_sec's because both have
                // offset 3.
                id = GetMessageCanId(MessageParamName.send_meas_delay);
                writer.WriteLine("BO_ " + id + " dL_RS_TIME_3: 8 LANTAVIO");
                if (IsMessageActive(MessageParamName.send_meas_delay))
                    writer.WriteLine("    SG_ dL_RS_TIME_MEASDELAY : 0|32@1+ (1,0) [0|0] \"\" LANTAVIO");
                if (IsMessageActive(MessageParamName.send_realtime_sec))
                    writer.WriteLine("    SG_ dL_RS_TIME_REAL_SEC : 32|32@1+ (1,0) [0|0] \"\" LANTAVIO");
                writer.WriteLine("");
            }
            if (IsMessageActive(MessageParamName.send_realtime_formatted))
            {
                id = GetMessageCanId(MessageParamName.send_realtime_formatted);
                writer.WriteLine("BO_ " + id + " dL_RS_TIME_4: 8 LANTAVIO");
                // The date and time parts are packed back to back. Year uses bits 0–11, month
                // 12–15, day 16–20, week 21–26, day of week 27–29, hour 30–34, minute 35–40,
                // second 41–46, and millisecond 47–56, leaving bits 57–63 unused.
                writer.WriteLine("    SG_ dL_RS_TIME_REAL_P_YEAR : 0|12@1+ (1,0) [1900|0] \"\" LANTAVIO");
                writer.WriteLine("    SG_ dL_RS_TIME_REAL_P_MON : 12|4@1+ (1,0) [1|12] \"\" LANTAVIO");
                writer.WriteLine("    SG_ dL_RS_TIME_REAL_P_DAY : 16|5@1+ (1,0) [1|31] \"\" LANTAVIO");
                writer.WriteLine("    SG_ dL_RS_TIME_REAL_P_WEEK : 21|6@1+ (1,0) [1|53] \"\" LANTAVIO");
                writer.WriteLine("    SG_ dL_RS_TIME_REAL_P_DOW : 27|3@1+ (1,0) [1|7] \"\" LANTAVIO");
                writer.WriteLine("    SG_ dL_RS_TIME_REAL_P_HOUR : 30|5@1+ (1,0) [0|23] \"\" LANTAVIO");
                writer.WriteLine("    SG_ dL_RS_TIME_REAL_P_MIN : 35|6@1+ (1,0) [0|59] \"\" LANTAVIO");
                writer.WriteLine("    SG_ dL_RS_TIME_REAL_P_SEC : 41|6@1+ (1,0) [0|59] \"\" LANTAVIO");
                writer.WriteLine("    SG_ dL_RS_TIME_REAL_P_MSEC : 47|10@1+ (1,0) [0|999] \"\" LANTAVIO");
                writer.WriteLine("");
            }
            if (IsMessageActive(MessageParamName.send_system_state))
            {
                id = GetMessageCanId(MessageParamName.send_system_state);
                writer.WriteLine("BO_ " + id + " dL_RS_STATE_1: 8 LANTAVIO");
                writer.WriteLine("    SG_ dL_RS_STATE_ACT_MEAS : 0|1@1+ (1,0) [0|0] \"\" LANTAVIO");
                writer.WriteLine("    SG_ dL_RS_STATE_ACT_REC : 1|1@1+ (1,0) [0|0] \"\" LANTAVIO");
                writer.WriteLine("    SG_ dL_RS_STATE_ACT_TRANS : 2|1@1+ (1,0) [0|0] \"\" LANTAVIO");
                writer.WriteLine("    SG_ dL_RS_STATE_BACKLOG : 3|1@1+ (1,0) [0|0] \"\" LANTAVIO");
                writer.WriteLine("    SG_ dL_RS_STATE_MEAS_TS : 4|4@1+ (1,0) [0|0] \"\" LANTAVIO");
                writer.WriteLine("    SG_ dL_RS_STATE_DATASET_TS : 8|4@1+ (1,0) [0|0] \"\" LANTAVIO");
                writer.WriteLine("    SG_ dL_RS_STATE_TRANS_TS : 12|4@1+ (1,0) [0|0] \"\" LANTAVIO");
                writer.WriteLine("");
            }
            if (IsMessageActive(MessageParamName.send_transfer_state))
            {
                id = GetMessageCanId(MessageParamName.send_transfer_state);
                writer.WriteLine("BO_ " + id + " dL_RS_STATE_2: 8 LANTAVIO");
                writer.WriteLine("    SG_ dL_RS_STATE_TRANS_ACT : 0|1@1+ (1,0) [0|0] \"\" LANTAVIO");
                writer.WriteLine("    SG_ dL_RS_STATE_TRANS_TYPE : 1|3@1+ (1,0) [0|0] \"\" LANTAVIO");
                writer.WriteLine("    SG_ dL_RS_STATE_TRANS_ID : 4|4@1+ (1,0) [0|0] \"\" LANTAVIO");
                writer.WriteLine("    SG_ dL_RS_STATE_TRANS_STAT : 8|4@1+ (1,0) [0|0] \"\" LANTAVIO");
                writer.WriteLine("    SG_ dL_RS_STATE_STAT_USB : 12|4@1+ (1,0) [0|0] \"\" LANTAVIO");
                writer.WriteLine("    SG_ dL_RS_STATE_STAT_WLAN : 16|4@1+ (1,0) [0|0] \"\" LANTAVIO");
                writer.WriteLine("    SG_ dL_RS_STATE_STAT_PPP : 20|4@1+ (1,0) [0|0] \"\" LANTAVIO");
                // A factor of 0.5 halves the raw byte, so a raw value of 200 reads as 100 %.
                writer.WriteLine("    SG_ dL_RS_STATE_ZIP_PROGR : 24|8@1+ (0.5,0) [0|0] \"\" LANTAVIO");
                writer.WriteLine("    SG_ dL_RS_STATE_TRANS_PROGR : 32|8@1+ (0.5,0) [0|0] \"\" LANTAVIO");
                // Starts at bit 41, so bit 40 is unused. Its 15 bits end at 55, right before
                // MIN_REMAIN's byte at 56–63.
                writer.WriteLine("    SG_ dL_RS_STATE_TRANS_RATE : 41|15@1+ (1,0) [0|0] \"\" LANTAVIO");
                writer.WriteLine("    SG_ dL_RS_STATE_MIN_REMAIN : 56|8@1+ (1,0) [0|0] \"\" LANTAVIO");
                writer.WriteLine("");
            }

            // Second pass: the CM_ comment lines follow all the BO_ definitions. They use the same
            // order and the same activity checks, so each comment refers to a signal written
            // above.
            if (IsMessageActive(MessageParamName.send_versions))
            {
                id = GetMessageCanId(MessageParamName.send_versions);
                writer.WriteLine("CM_ SG_ " + id + " dL_RS_VERS_PROTO_MINOR \"Protocol version minor\";");
                writer.WriteLine("CM_ SG_ " + id + " dL_RS_VERS_FIRMW_MAJOR \"Firmware version dL major\";");
                writer.WriteLine("CM_ SG_ " + id + " dL_RS_VERS_FIRMW_MINOR \"Firmware version dL minor\";");
                writer.WriteLine("CM_ SG_ " + id + " dL_RS_VERS_FIRMW_REV \"Firmware version dL revision\";");
                writer.WriteLine("CM_ SG_ " + id + " dL_RS_VERS_FIRMW_DEVEL \"Firmware version dL devel [3x ASCII]\";");
                writer.WriteLine("");
            }
            if (IsMessageActive(MessageParamName.send_meastime_usec))
            {
                id = GetMessageCanId(MessageParamName.send_meastime_usec);
                writer.WriteLine("CM_ SG_ " + id + " dL_RS_TIME_MEAS_USEC \"Measurement time UTC [µs]\";");
                writer.WriteLine("");
            }
            if (IsMessageActive(MessageParamName.send_realtime_usec))
            {
                id = GetMessageCanId(MessageParamName.send_realtime_usec);
                writer.WriteLine("CM_ SG_ " + id + " dL_RS_TIME_REAL_USEC \"Real time UTC [µs]\";");
                writer.WriteLine("");
            }
            if (IsMessageActive(MessageParamName.send_meas_delay) || IsMessageActive(MessageParamName.send_realtime_sec))
            {
                // Same shared ID as the definition block. Each comment is again written only if
                // its own kind is active.
                id = GetMessageCanId(MessageParamName.send_meas_delay);
                if (IsMessageActive(MessageParamName.send_meas_delay))
                    writer.WriteLine("CM_ SG_ " + id + " dL_RS_TIME_MEASDELAY \"Measurement delay [µs]\";");
                if (IsMessageActive(MessageParamName.send_realtime_sec))
                    writer.WriteLine("CM_ SG_ " + id + " dL_RS_TIME_REAL_SEC \"Real time UTC [s]\";");
                writer.WriteLine("");
            }
            if (IsMessageActive(MessageParamName.send_realtime_formatted))
            {
                id = GetMessageCanId(MessageParamName.send_realtime_formatted);
                writer.WriteLine("CM_ SG_ " + id + " dL_RS_TIME_REAL_P_YEAR \"Real time part year\";");
                writer.WriteLine("CM_ SG_ " + id + " dL_RS_TIME_REAL_P_MON \"Real time part month\";");
                writer.WriteLine("CM_ SG_ " + id + " dL_RS_TIME_REAL_P_DAY \"Real time part day\";");
                writer.WriteLine("CM_ SG_ " + id + " dL_RS_TIME_REAL_P_WEEK \"Real time part calendar week\";");
                writer.WriteLine("CM_ SG_ " + id + " dL_RS_TIME_REAL_P_DOW \"Real time part day of week\";");
                writer.WriteLine("CM_ SG_ " + id + " dL_RS_TIME_REAL_P_HOUR \"Real time part hour\";");
                writer.WriteLine("CM_ SG_ " + id + " dL_RS_TIME_REAL_P_MIN \"Real time part minute\";");
                writer.WriteLine("CM_ SG_ " + id + " dL_RS_TIME_REAL_P_SEC \"Real time part second\";");
                writer.WriteLine("CM_ SG_ " + id + " dL_RS_TIME_REAL_P_MSEC \"Real time part millisecond\";");
                writer.WriteLine("");
            }
            if (IsMessageActive(MessageParamName.send_system_state))
            {
                id = GetMessageCanId(MessageParamName.send_system_state);
                writer.WriteLine("CM_ SG_ " + id + " dL_RS_STATE_ACT_MEAS \"Active measurement\";");
                writer.WriteLine("CM_ SG_ " + id + " dL_RS_STATE_ACT_REC \"Active data recording\";");
                writer.WriteLine("CM_ SG_ " + id + " dL_RS_STATE_ACT_TRANS \"Active transfer\";");
                writer.WriteLine("CM_ SG_ " + id + " dL_RS_STATE_BACKLOG \"Backlog execution\";");
                writer.WriteLine("CM_ SG_ " + id + " dL_RS_STATE_MEAS_TS \"Measurement target state (debug)\";");
                writer.WriteLine("CM_ SG_ " + id + " dL_RS_STATE_DATASET_TS \"Data set creation target state (debug)\";");
                writer.WriteLine("CM_ SG_ " + id + " dL_RS_STATE_TRANS_TS \"Data transfer target state (debug)\";");
                writer.WriteLine("");
            }
            if (IsMessageActive(MessageParamName.send_transfer_state))
            {
                id = GetMessageCanId(MessageParamName.send_transfer_state);
                writer.WriteLine("CM_ SG_ " + id + " dL_RS_STATE_TRANS_ACT \"Data transfer active\";");
                writer.WriteLine("CM_ SG_ " + id + " dL_RS_STATE_TRANS_TYPE \"Data transfer target type\";");
                writer.WriteLine("CM_ SG_ " + id + " dL_RS_STATE_TRANS_ID \"Data transfer target ID\";");
                writer.WriteLine("CM_ SG_ " + id + " dL_RS_STATE_TRANS_STAT \"Data transfer state\";");
                writer.WriteLine("CM_ SG_ " + id + " dL_RS_STATE_STAT_USB \"USB state\";");
                writer.WriteLine("CM_ SG_ " + id + " dL_RS_STATE_STAT_WLAN \"WLAN state\";");
                writer.WriteLine("CM_ SG_ " + id + " dL_RS_STATE_STAT_PPP \"PPP state\";");
                writer.WriteLine("CM_ SG_ " + id + " dL_RS_STATE_ZIP_PROGR \"Zipping progress [%]\";");
                writer.WriteLine("CM_ SG_ " + id + " dL_RS_STATE_TRANS_PROGR \"Data transfer progress [%]\";");
                writer.WriteLine("CM_ SG_ " + id + " dL_RS_STATE_TRANS_RATE \"Data transfer rate [kbps]\";");
                writer.WriteLine("CM_ SG_ " + id + " dL_RS_STATE_MIN_REMAIN \"Remaining data transfer time [min]\";");
                writer.WriteLine("");
            }
        }


        public override bool CanExport()
        {
            // An inactive parent suppresses export, whatever the base class would decide.
            if (!MalNode.ParentMalNode.Active)
                return false;
            else
                return base.CanExport();
        }

        public static bool IsExtendedCanId(uint id)
        {
            // Any of the top three bits set counts as extended. Example: 0x8000_0123 >> 29 = 4, so
            // it is extended; 0x7FF >> 29 = 0, so it is standard.
            return (id >> 29) > 0;
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            // A node that cannot export writes nothing, not even the tags.
            if (!CanExport())
                return string.Empty;
            iw.WriteOpenTag("sendrunstate");
            // The channel comes from the parent, which this cast requires to be a ConnectorBus.
            iw.WriteParameter("channel", ((ConnectorBus)MalNode.ParentExtension).ChannelNumber, DatalogParameterType.Integer);
            iw.WriteParameter("id", MalNode, DatalogParameterType.CanId);
            // The extended flag is derived from the raw "id" parameter, not from the masked
            // StartingCanId.
            iw.WriteParameter("idext", IsExtendedCanId(ParamId), DatalogParameterType.Bool);
            iw.WriteParameter("updaterate", MalNode, DatalogParameterType.Integer);

            // Every child writes its own line, active or not. Inactive messages are exported as
            // false rather than left out.
            foreach (IMalNode msg in MalNode.ChildMalNodeList)
            {
                ((RunstateMessage)msg.Extension).DoExport(iw);
            }

            iw.WriteCloseTag("sendrunstate");
            return string.Empty;
        }


        public static void DoExportRunstate(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            // Only the first node with type name "Runstate" is exported. If there is none, nothing
            // is written.
            var runstate = nodes.Find(x => x.TypeName == "Runstate");
            if (runstate != null)
                ((Runstate)runstate.Extension).DoExport(iw);
        }

    }
}
