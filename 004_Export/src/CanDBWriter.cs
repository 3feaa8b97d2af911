/*
 * Serialises a CanDB network model into DBC text on a stream, using Windows-1252 encoding and CR
 * LF line ends. The public Write(CanDB, bool) drives everything. It first makes node short names
 * unique, then scans for names longer than 32 characters. It then emits the sections in a fixed
 * order: version, BS_, the BU_ node list, BO_/SG_ message blocks, CM_ comments, attribute
 * definitions, defaults and values, VAL_ tables and SIG_VALTYPE_ entries. Renaming overwrites
 * ShortName on the model objects in place, and every later section reads those values. Each rename
 * is recorded in AdaptedNameMessageList and in the NameChanged flags.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Globalization;
using CALVETIX.Shared.Base.ErrorHandling;
using CALVETIX.Export.CanDB.Properties;

namespace CALVETIX.Export.CanDB
{
    /// <summary>
    /// The <c>CanDBWriter</c> class is used to write a <c>CanDB</c> object
    /// to a .dbc file that is compliant with the CANdb specification 
    /// in version 2.0.x and higher.
    /// 
    /// </summary>
    public class CanDBWriter : StreamWriter
    {
        /// <summary>
        /// Assigned to NewLine in the constructor and also appended explicitly in a few places, so
        /// those WriteLine calls produce an extra empty line.
        /// </summary>
        private const string NEW_LINE = "\r\n";
        //8-bit character encoding "Latin-1"
        //Because of spaces in mesurements, use only 7-bit encoding is to be avoided.
        private const int CODEPAGE_ANSI_LATIN_1 = 1252;
        //Conform with CALVETIX application notes from 25.01.2016
        private const string CANDB_VERSION = "VERSION \"HIPBNYYYYYYYYYYYYYYYYYYYYYYYYYYY\"";
        //Message short names of all nodes of the network currently written
        private Dictionary<string, CanMessage> networkMsgShortNames = new Dictionary<string, CanMessage>();

        /// <summary>
        /// Initializes a new instance of the <see cref="CanDBWriter"  /> class.
        /// </summary>
        /// <param name="stream">The stream to write to.</param>
        public CanDBWriter(Stream stream)
            : base(stream, Encoding.GetEncoding(CODEPAGE_ANSI_LATIN_1))
        {
            // Fixes the line terminator of every WriteLine to CR LF, whatever the platform default
            // is.
            NewLine = NEW_LINE;
        }

        /// <summary>
        /// Set to true when any signal got a uniqueness suffix or a DBC-conform short name that
        /// differs from its Name. Once set it stays true for later Write calls on the same writer,
        /// because Write(CanDB, bool) only recreates the name list and the message dictionary.
        /// </summary>
        public bool SignalNameChanged
        {
            get;
            private set;
        }

        /// <summary>
        /// Same rule as SignalNameChanged, for messages; message names are made unique across all
        /// nodes of the network.
        /// </summary>
        public bool MessageNameChanged
        {
            get;
            private set;
        }

        /// <summary>
        /// Same rule as SignalNameChanged, for nodes.
        /// </summary>
        public bool NodeNameChanged
        {
            get;
            private set;
        }

        /// <summary>
        /// Human-readable notes, one per renamed network, node, message or signal, built from
        /// resource format strings with the old and new name. It is null until Write(CanDB, bool)
        /// creates it, so the per-node Write must only run from there.
        /// </summary>
        public List<string> AdaptedNameMessageList
        {
            get;
            private set;
        }

        /// <summary>
        /// Writes one node's transmitted messages as BO_ lines, each followed by its SG_ lines. A
        /// first pass renames every message against the network-wide dictionary and every signal
        /// against a dictionary local to this call. Signal short names are therefore unique only
        /// among the messages of this node. The second pass writes, so every BO_ and SG_ line
        /// already uses final short names.
        /// </summary>
        internal void Write(CanDBCanNode node, string networkName)
        {
            Dictionary<string, CanDBSignal> signalShortNames = new Dictionary<string, CanDBSignal>();

            foreach (CanMessage canMsg in node.TxCanMessageList)
            {
                bool nameAdapted = CreateUniqueMessageName(canMsg, networkMsgShortNames);

                // Add cannot hit a duplicate key here because CreateUniqueMessageName has just
                // changed ShortName until the key is absent.
                networkMsgShortNames.Add(canMsg.ShortName, canMsg);

                // A uniqueness rename is reported with its own text; otherwise a ShortName that
                // differs from Name means the name was made DBC-conform or cut to 32 characters.
                if (nameAdapted)
                {
                    MessageNameChanged = true;
                    AdaptedNameMessageList.Add(string.Format(Resources.MESSAGE_NAME_ADAPTED_TO_UNIQUE_NAME, canMsg.Name, canMsg.ShortName));
                }
                else
                    if (!canMsg.ShortName.Equals(canMsg.Name))
                    {
                        MessageNameChanged = true;
                        AdaptedNameMessageList.Add(string.Format(Resources.NAME_ADAPTED_TO_CANDB_CONFORM_NAME, canMsg.Name, canMsg.ShortName));
                    }

                foreach (CanDBSignal cdbSignal in canMsg.Signals)
                {
                    nameAdapted = CreateUniqueSignalName(cdbSignal, signalShortNames);

                    signalShortNames.Add(cdbSignal.ShortName, cdbSignal);

                    if (nameAdapted)
                    {
                        SignalNameChanged = true;
                        AdaptedNameMessageList.Add(string.Format(Resources.SIGNAL_NAME_ADAPTED_TO_UNIQUE_NAME, cdbSignal.Name, cdbSignal.ShortName));
                    }
                    else
                        if (!cdbSignal.ShortName.Equals(cdbSignal.Name))
                        {
                            SignalNameChanged = true;
                            AdaptedNameMessageList.Add(string.Format(Resources.NAME_ADAPTED_TO_CANDB_CONFORM_NAME, cdbSignal.Name, cdbSignal.ShortName));
                        }
                }
            }

            //always use short name
            string txNode = node.ShortName;
            // Each BO_ line carries the adjusted CAN ID, the message short name, the DLC (derived
            // from the used bits when no DLC was set) and the node short name as transmitter.
            foreach (CanMessage msg in node.TxCanMessageList)
            {
                //Conform with CALVETIX application notes from 25.01.2016
                //BO_ 2147483648 Test_0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF: 8 BM_Grp1_Node2
                WriteLine("BO_ {0} {1}: {2} {3}", CanDbOutputHelpers.GetAdjustedCanID(msg), msg.ShortName, msg.Dlc, txNode);
                foreach (CanDBSignal signal in msg.Signals)
                    Write(signal, networkName);
            }
            // The empty line separates this node's message blocks from the next node's.
            WriteLine("");
        }

        /// <summary>
        /// Writes one SG_ line whose receiver field is the network name, which Write(CanDB, bool)
        /// also lists first on the BU_ line. Placeholder {10} puts the multiplexer text between the
        /// signal name and the colon. {3} is the ByteOrder enum value: 0 for Motorola, 1 for Intel.
        /// </summary>
        internal void Write(CanDBSignal signal, string networkName)
        {
            //Conform with CALVETIX application notes from 25.01.2016
            //Valid: SG_ 01234567890123456789012345678901 : 65535|1@1+ (0.003921568627450980392,0) [0|65535] "" 3658B_Node3,Ger_GW_Chassis_535
            string signalFormat = " SG_ {0} {10}: {1}|{2}@{3}{4} ({5},{6}) [{7}|{8}] \"{9}\" " + networkName;

            // Invariant culture keeps '.' as the decimal separator for factor, offset and range.
            // Under a culture using ',', a factor of 0.5 would print as 0,5 and clash with the
            // comma inside the (factor,offset) pair.
            var culture = CultureInfo.InvariantCulture;
            WriteLine(
                    signalFormat,
                    signal.ShortName,
                    signal.DataFormat.StartBit,
                    signal.DataFormat.BitCount,
                    (int)signal.ByteOrder,
                    signal.Sign,
                    signal.Scaling.Factor.ToString(culture),
                    signal.Scaling.Offset.ToString(culture),
                    signal.Range.Min.ToString(culture),
                    signal.Range.Max.ToString(culture),
                    signal.Unit,
                    signal.MultiplexData);
        }

        /// <summary>
        /// The numbers are positions in the VFrameFormat ENUM defined in Write(CanDB, bool): 0
        /// StandardCAN, 1 ExtendedCAN, 14 StandardCAN_FD, 15 ExtendedCAN_FD. For example, an
        /// extended FD message gets 15.
        /// </summary>
        public void WriteFdType(CanMessage msg)
        {
            string canId = CanDbOutputHelpers.GetAdjustedCanID(msg);
            int vFrameFormat = 0;
            if (msg.IsFd)
            {
                if (msg.IsExtended)
                    vFrameFormat = 15;
                else
                    vFrameFormat = 14;
            }
            else
                if (msg.IsExtended)
                vFrameFormat = 1;
            else
                vFrameFormat = 0;

            WriteLine("BA_ \"VFrameFormat\" BO_ {0} {1};", canId, vFrameFormat);
        }

        /// <summary>
        /// Spontaneous messages get GenMsgSendType 1, the second ENUM entry "spontaneous"; cyclic
        /// messages rely on the "cyclic" default. A positive rate in Hz becomes a period by
        /// truncating division: 20 Hz gives 50 ms and 50000 µs, and 3 Hz gives 333 ms and 333333
        /// µs. With rate 0 no cycle time is written.
        /// </summary>
        public void WriteSampleRate(CanMessage msg)
        {
            string canId = CanDbOutputHelpers.GetAdjustedCanID(msg);
            if (!msg.Cyclic)
                WriteLine("BA_ \"GenMsgSendType\" BO_ {0} {1};", canId, "1");
            if (msg.SampleRate > 0)
            {
                uint gmct = (uint)(1000.0 / msg.SampleRate);
                WriteLine("BA_ \"GenMsgCycleTime\" BO_ {0} {1};", canId, gmct);
                gmct = (uint)(1E6 / msg.SampleRate);
                WriteLine("BA_ \"GenMsgCycleTimeus\" BO_ {0} {1};", canId, gmct);
            }
        }

        /// <summary>
        /// Skips null or empty comments; double quotes become single quotes so the text cannot
        /// close the quoted DBC string early.
        /// </summary>
        internal void WriteMessageComments(CanMessage msg)
        {
            //Conform with CALVETIX application notes from 25.01.2016
            //Valid: CM_ BO_ 2147483648 "This is a comment for message Ger_Gw_Chassis_PCAND2";
            string canId = CanDbOutputHelpers.GetAdjustedCanID(msg);
            if (!string.IsNullOrEmpty(msg.Comment))
                WriteLine("CM_ BO_ {0} \"{1}\";", canId, msg.Comment.Replace('"', '\''));
        }

        /// <summary>
        /// Uses the same quoting rule as message comments, writing one CM_ SG_ line per signal that
        /// has a comment, keyed by CAN ID and signal short name.
        /// </summary>
        internal void WriteSignalComments(CanMessage msg)
        {
            //Conform with CALVETIX application notes from 25.01.2016
            //Valid: CM_ SG_ 2147483648 01234567890123456789012345678901 "TestMessage with logo ¢Signal ¢Name 4";
            string canId = CanDbOutputHelpers.GetAdjustedCanID(msg);
            foreach (CanDBSignal signal in msg.Signals)
                if (!string.IsNullOrEmpty(signal.Comment))
                    WriteLine("CM_ SG_ {0} {1} \"{2}\";", canId, signal.ShortName, signal.Comment.Replace('"', '\''));
        }

        /// <summary>
        /// BO_ lines hold at most 32 characters of the name, so a longer conform name is kept in
        /// full in SystemMessageLongSymbol. Write(CanDB, bool) emits that attribute's definition
        /// only when its scan found such a name.
        /// </summary>
        internal void WriteMessageLongNames(CanMessage msg)
        {
            string canId = CanDbOutputHelpers.GetAdjustedCanID(msg);
            if (msg.AdaptedName.Length > 32)
                WriteLine("BA_ \"SystemMessageLongSymbol\" BO_ {0} \"{1}\";", canId, msg.AdaptedName);
        }

        /// <summary>
        /// Signal counterpart of WriteMessageLongNames, writing SystemSignalLongSymbol for each
        /// signal whose conform name exceeds 32 characters.
        /// </summary>
        internal void WriteSignalLongNames(CanMessage msg)
        {
            string canId = CanDbOutputHelpers.GetAdjustedCanID(msg);
            foreach (CanDBSignal signal in msg.Signals)
                if (signal.AdaptedName.Length > 32)
                    WriteLine("BA_ \"SystemSignalLongSymbol\" SG_ {0} {1} \"{2}\";", canId, signal.ShortName, signal.AdaptedName);
        }

        /// <summary>
        /// Write, not WriteLine, opens the VAL_ line so WriteVTabEntries can append the value pairs
        /// and end it with the semicolon. Signals with no table or an empty one produce nothing.
        /// </summary>
        internal void WriteSignalVTabs(CanMessage msg)
        {
            string canId = CanDbOutputHelpers.GetAdjustedCanID(msg);
            foreach (CanDBSignal signal in msg.Signals)
            {
                VTabScaling vTabScaling = signal.VTabScaling;
                if (vTabScaling != null && vTabScaling.Count > 0)
                {
                    Write("VAL_ {0} {1}", canId, signal.ShortName);
                    WriteVTabEntries(vTabScaling, (int)signal.BitSize, signal.ShortName);
                }
            }
        }

        /// <summary>
        /// For range scalings the entry count is capped at VALUETAB_RANGE_UPPER_LIMIT and a warning
        /// is logged; only entries below the cap are kept. Entries are then emitted from the
        /// highest index down, each as its number and quoted text. With three entries, for example,
        /// the order is index 2, 1, 0.
        /// </summary>
        private void WriteVTabEntries(VTabScaling scaling, int signalBitSize, string sigName)
        {
            //Limitation of the max. number of Value Tables because of restrictions of CANvils CAN Manager
            //and a restriction of the used PARSER API
            int numberOfEntriesForRange = scaling.IsRangeScaling ? Math.Min(scaling.Count, CanDbOutputHelpers.VALUETAB_RANGE_UPPER_LIMIT) : scaling.Count;
            if (numberOfEntriesForRange < scaling.Count)
            {
                LogMessageHandler.AddMessage(
                    MsgSink.Log,
                    DateTime.Now,
                    MessageType.warning,
                    string.Format(Resources.WARNING_VTAB_RANGE_CONTAINS_TOO_MANY_ENTRIES, sigName),
                    "CanDBWriter");
            }

            //Write entries from last to first one because of issues with DaVinci 
            //which ignores the last Value Table entry
            for (int i = numberOfEntriesForRange - 1; i >= 0; i--)
            {
                int number = scaling.Numbers[i];
                Write(" {0} \"{1}\"", number, scaling.GetText(number));
            }
            WriteLine(";");
        }

        /// <summary>
        /// Called only for FD databases, after the VFrameFormat definition and default have been
        /// written.
        /// </summary>
        internal void WriteFdTypes(CanDBCanNode node)
        {
            foreach (CanMessage canMsg in node.TxCanMessageList)
                WriteFdType(canMsg);
        }

        /// <summary>
        /// Called only when sample rates are requested, after the GenMsg attribute definitions and
        /// defaults.
        /// </summary>
        internal void WriteSampleRates(CanDBCanNode node)
        {
            foreach (CanMessage canMsg in node.TxCanMessageList)
                WriteSampleRate(canMsg);
        }

        /// <summary>
        /// BitCount / 32 maps a 32-bit float to 1 and a 64-bit float to 2, the SIG_VALTYPE_ codes
        /// for single and double precision; other data types get no line.
        /// </summary>
        internal void WriteFloatSignalTypes(CanMessage canMsg)
        {
            // Values of floating point signals have to be marked with following additional information: "SIG_VALTYPE_  BO_  SG_  :  " 
            // + byteOrderOfCanSignal
            // Example: SIG_VALTYPE_ 3234575 ECU2_TestMsg20193122 : 1;
            foreach (CanDBSignal signal in canMsg.Signals)
                if ((signal.DataFormat.DataType == DataType.Float32) || (signal.DataFormat.DataType == DataType.Float64))
                    WriteLine("SIG_VALTYPE_ " + CanDbOutputHelpers.GetAdjustedCanID(canMsg) + " " + signal.ShortName + " : " + (signal.DataFormat.BitCount / 32).ToString() + ";");
        }

        /// <summary>
        /// Writes each message of the <see cref="CanDB"  />-object to a dbc file.
        /// </summary>
        /// <param name="canDb"><see cref="CanDB"  />-object that holds the network messages.</param>
        /// <param name="includeSampleRates">If true, <see cref="CanMessage"  />-messages will include a sample rate. Otherwise the sample rate will be ignored.</param>
        public void Write(CanDB canDb, bool includeSampleRates)
        {
            // Any failure while renaming or writing is rethrown as ApplicationException carrying
            // the original message and exception; lines already written are not removed.
            try
            {
                // The rename list and the network-wide message dictionary start empty for each
                // network written.
                AdaptedNameMessageList = new List<string>();
                networkMsgShortNames = new Dictionary<string, CanMessage>();

                // The network name is made DBC-conform because it appears as a node on the BU_
                // line and as the receiver on every SG_ line.
                string networkName = CanDbOutputHelpers.GetConformIdentifier(canDb.NetworkName);
                if (!networkName.Equals(canDb.NetworkName))
                    AdaptedNameMessageList.Add(string.Format(Resources.NAME_ADAPTED_TO_CANDB_CONFORM_NAME, canDb.NetworkName, networkName));

                // Node renaming finishes before anything is written, since the BU_ line lists the
                // final node short names.
                Dictionary<string, CanDBCanNode> nodeShortNames = new Dictionary<string, CanDBCanNode>();
                foreach (CanDBCanNode canNode in canDb.Nodes)
                {
                    bool nameAdapted = CreateUniqueNodeName(canNode, nodeShortNames);
                    nodeShortNames.Add(canNode.ShortName, canNode);

                    if (nameAdapted)
                    {
                        AdaptedNameMessageList.Add(string.Format(Resources.NODE_NAME_ADAPTED_TO_UNIQUE_NAME, canNode.Name, canNode.ShortName));

                        NodeNameChanged = true;
                        // continue avoids reporting the same node twice, once for the suffix and
                        // once for differing from Name.
                        continue;
                    }

                    if (!canNode.ShortName.Equals(canNode.Name))
                    {
                        NodeNameChanged = true;
                        AdaptedNameMessageList.Add(string.Format(Resources.NAME_ADAPTED_TO_CANDB_CONFORM_NAME, canNode.Name, canNode.ShortName));
                    }
                }

                // The scan below only decides whether the long-symbol attribute definitions,
                // defaults and values are written; it skips work once flags are already set. The
                // limit 32 matches the length CanMessage.Name cuts ShortName to.
                bool anyLongSignalName = false;
                bool anyLongMessageName = false;
                bool anyLongNodeName = false;

                foreach (CanDBCanNode canNode in canDb.Nodes)
                {
                    if (canNode.AdaptedName.Length > 32)
                    {
                        anyLongNodeName = true;
                        if (anyLongSignalName && anyLongMessageName)
                        {
                            break;
                        }
                    }
                    if (!(anyLongSignalName && anyLongMessageName))
                    {
                        foreach (CanMessage canMessage in canNode.TxCanMessageList)
                        {
                            if (canMessage.AdaptedName.Length > 32)
                            {
                                anyLongMessageName = true;
                            }
                            if (!anyLongSignalName)
                            {
                                foreach (CanDBSignal canSignal in canMessage.Signals)
                                {
                                    if (canSignal.AdaptedName.Length > 32)
                                    {
                                        anyLongSignalName = true;
                                        break;
                                    }
                                }
                                if (anyLongSignalName && anyLongMessageName)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }

                // The version line is followed by an empty line because NEW_LINE is added before
                // WriteLine ends the line.
                WriteLine(CANDB_VERSION + NEW_LINE);

                WriteLine("BS_: ");
                WriteLine();

                //Write all nodes to file, the networks name is always added first
                string nodes = "BU_: " + networkName;
                // The network name comes first on BU_, followed by each unique node short name,
                // separated by spaces.
                foreach (string key in nodeShortNames.Keys)
                {
                    //always use short name
                    nodes += " " + key;
                }

                WriteLine(nodes);
                WriteLine(NEW_LINE);

                // Message and signal renaming happens inside these calls, node by node, so each
                // node's messages are checked against the messages of the nodes before it.
                foreach (CanDBCanNode canNode in canDb.Nodes)
                    Write(canNode, networkName);

                WriteLine(string.Empty);
                // Comments follow all message blocks and refer to messages by CAN ID; for each
                // node, message comments come before signal comments.
                foreach (CanDBCanNode canNode in canDb.Nodes)
                {
                    foreach (CanMessage msg in canNode.TxCanMessageList)
                        WriteMessageComments(msg);

                    foreach (CanMessage msg in canNode.TxCanMessageList)
                        WriteSignalComments(msg);
                }

                WriteLine(string.Empty);

                // Baudrate is always defined, defaulted and set. The other attributes depend on
                // IsFd, includeSampleRates and the long-name scan, and each is defined before any
                // BA_ value uses it.
                WriteLine("BA_DEF_        \"Baudrate\" INT 0 1000000;");

                if (canDb.IsFd)
                {
                    WriteLine("BA_DEF_ BO_  \"CANFD_BRS\" ENUM  \"0\",\"1\";");

                    WriteLine("BA_DEF_  \"BusType\" STRING ;");

                    WriteLine("BA_DEF_ BO_  \"VFrameFormat\" ENUM  \"StandardCAN\",\"ExtendedCAN\",\"reserved\",\"reserved\",\"reserved\",\"reserved\",\"reserved\",\"reserved\",\"reserved\",\"reserved\",\"reserved\",\"reserved\",\"reserved\",\"reserved\",\"StandardCAN_FD\",\"ExtendedCAN_FD\";");
                }

                if (includeSampleRates)
                {
                    WriteLine("BA_DEF_ BO_    \"GenMsgSendType\" ENUM \"cyclic\", \"spontaneous\";");
                    // Defaults written below are 100 ms and 100000 µs, inside these ranges.
                    WriteLine("BA_DEF_ BO_    \"GenMsgCycleTime\" INT 1 1000;");
                    WriteLine("BA_DEF_ BO_    \"GenMsgCycleTimeus\" INT 1000 1000000;");
                }

                if (anyLongSignalName)
                    WriteLine("BA_DEF_ SG_    \"SystemSignalLongSymbol\" STRING;");
                if (anyLongMessageName)
                    WriteLine("BA_DEF_ BO_    \"SystemMessageLongSymbol\" STRING;");
                if (anyLongNodeName)
                    WriteLine("BA_DEF_ BU_    \"SystemNodeLongSymbol\" STRING;");

                WriteLine(string.Empty);

                WriteLine("BA_DEF_DEF_    \"Baudrate\" " + canDb.Baudrate.ToString() + ";");

                if (canDb.IsFd)
                {
                    WriteLine("BA_DEF_DEF_  \"CANFD_BRS\" \"1\";");

                    WriteLine("BA_DEF_DEF_  \"BusType\" \"\";");

                    WriteLine("BA_DEF_DEF_  \"VFrameFormat\" \"StandardCAN\";");
                }

                if (includeSampleRates)
                {
                    WriteLine("BA_DEF_DEF_    \"GenMsgSendType\" \"cyclic\";");
                    WriteLine("BA_DEF_DEF_    \"GenMsgCycleTime\" 100;");
                    WriteLine("BA_DEF_DEF_    \"GenMsgCycleTimeus\" 100000;");
                }

                if (anyLongSignalName)
                    WriteLine("BA_DEF_DEF_    \"SystemSignalLongSymbol\" \"\";");
                if (anyLongMessageName)
                    WriteLine("BA_DEF_DEF_    \"SystemMessageLongSymbol\" \"\";");
                if (anyLongNodeName)
                    WriteLine("BA_DEF_DEF_    \"SystemNodeLongSymbol\" \"\";");

                WriteLine(string.Empty);

                // Attribute values come after all definitions and defaults.
                WriteLine("BA_ \"Baudrate\" " + canDb.Baudrate.ToString() + ";");

                if (canDb.IsFd)
                {
                    WriteLine("BA_ \"BusType\" \"CAN FD\";");

                    foreach (CanDBCanNode canNode in canDb.Nodes)
                        WriteFdTypes(canNode);
                }

                if (includeSampleRates)
                {
                    foreach (CanDBCanNode canNode in canDb.Nodes)
                        WriteSampleRates(canNode);
                }

                // Each node whose conform name exceeds 32 characters gets its full name, keyed by
                // its short name.
                if (anyLongNodeName)
                {
                    foreach (CanDBCanNode canNode in canDb.Nodes)
                    {
                        if (canNode.AdaptedName.Length > 32)
                        {
                            WriteLine("BA_ \"SystemNodeLongSymbol\" BU_ {0} \"{1}\";", canNode.ShortName, canNode.AdaptedName);
                        }
                    }
                }

                if (anyLongMessageName)
                {
                    foreach (CanDBCanNode canNode in canDb.Nodes)
                    {
                        foreach (CanMessage canMsg in canNode.TxCanMessageList)
                        {
                            WriteMessageLongNames(canMsg);
                        }
                    }
                }

                if (anyLongSignalName)
                {
                    foreach (CanDBCanNode canNode in canDb.Nodes)
                    {
                        foreach (CanMessage canMsg in canNode.TxCanMessageList)
                        {
                            WriteSignalLongNames(canMsg);
                        }
                    }
                }

                WriteLine(string.Empty);

                // Value tables for every message of every node come after all attribute values.
                foreach (CanDBCanNode canNode in canDb.Nodes)
                    foreach (CanMessage canMsg in canNode.TxCanMessageList)
                        WriteSignalVTabs(canMsg);

                WriteLine(string.Empty);

                foreach (CanDBCanNode canNode in canDb.Nodes)
                    foreach (CanMessage canMsg in canNode.TxCanMessageList)
                        WriteFloatSignalTypes(canMsg);

                WriteLine(string.Empty);

                // Pushes the StreamWriter buffer to the underlying stream; the stream itself is
                // left open.
                this.Flush();
            }
            catch (Exception ex)
            {
                throw new ApplicationException(ex.Message + NEW_LINE, ex);
            }
        }

        /// <summary>
        /// If name is longer than 32 chars it will be truncated. Otherwise it will have the given name.
        /// Each name has a suffix of a generated number starting with 1.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="idx"></param>
        /// <returns></returns>
        private string CreateValidCanDBIdentifier(string name, int idx)
        {
            // Example: a 40-character name with idx 12 gives the 3-character suffix "_12", keeps
            // 29 characters of the name and yields exactly 32. "Speed" with idx 1 becomes
            // "Speed_1". Math.Max keeps the length non-negative if the suffix alone exceeded 32.
            string suffix = "_" + idx.ToString();
            int nameEndPos = Math.Max(0, Math.Min(name.Length, 32 - suffix.Length)); //0 <= newLength <= 32
            return name.Substring(0, nameEndPos) + suffix;
        }

        /// <summary>
        /// Tries the current short name first, then template_1, template_2 and so on until the name
        /// is absent from the dictionary. Each suffix is built on the template, not on the previous
        /// attempt. ShortName is overwritten, and true is returned if any suffix was applied.
        /// </summary>
        private bool CreateUniqueNodeName(CanDBCanNode node, Dictionary<string, CanDBCanNode> nodeNames)
        {
            string templateName = node.ShortName;
            bool uniquenessAdapted = false;
            int nodeNum = 1;
            while (nodeNames.ContainsKey(node.ShortName))
            {
                node.ShortName = CreateValidCanDBIdentifier(templateName, nodeNum);
                nodeNum++;
                uniquenessAdapted = true;
            }
            return uniquenessAdapted;
        }

        /// <summary>
        /// Same scheme as CreateUniqueNodeName, for messages across the whole network being
        /// written.
        /// </summary>
        private bool CreateUniqueMessageName(CanMessage msg, Dictionary<string, CanMessage> msgNames)
        {
            string templateName = msg.ShortName;
            bool uniquenessAdapted = false;
            int msgNum = 1;
            while (msgNames.ContainsKey(msg.ShortName))
            {
                msg.ShortName = CreateValidCanDBIdentifier(templateName, msgNum);
                msgNum++;
                uniquenessAdapted = true;
            }
            return uniquenessAdapted;
        }

        /// <summary>
        /// Same scheme as CreateUniqueNodeName, for signals within one node's messages.
        /// </summary>
        private bool CreateUniqueSignalName(CanDBSignal sig, Dictionary<string, CanDBSignal> sigNames)
        {
            bool uniquenessAdapted = false;
            string templateName = sig.ShortName;
            int signalNum = 1;
            while (sigNames.ContainsKey(sig.ShortName))
            {
                sig.ShortName = CreateValidCanDBIdentifier(templateName, signalNum);
                signalNum++;
                uniquenessAdapted = true;
            }
            return uniquenessAdapted;
        }
    }
}
