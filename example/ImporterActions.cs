/*
 * Builds an importer object model by hand, the way the host's description-file importer fills it.
 * Every object comes from one AcquisitionFactoryStub and is hooked under its parent with the
 * stubs' Add methods: a bus connector, then the ECU list, the ECU and its two protocols.
 * CanMessage, CanSignal and FactorOffset bundle the repeated create, set and add steps. After one
 * signal is moved between messages, PrintTree walks the finished model depth-first, and Describe
 * and Scaling turn each object into one line of text.
 */
using System;
using System.Collections;
using System.Linq;
using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.Types;
using OpenIpeMotionImportApp.IPEmotionStubs;
using static System.FormattableString;

namespace EldeLio.Example
{
    /// <summary>
    /// The host's description-file importer around the plug-in's importer object model (OpenIpeMotionImportApp.IPEmotionStubs):
    /// it fills the model through AcquisitionFactoryStub as it reads a description file.
    /// </summary>
    public static partial class Program
    {
        /// <summary>
        /// Builds a small ECU description (a CAN protocol with two messages, an XCP on CAN protocol with a DAQ list), moves
        /// the gear signal to the gearbox message and prints the tree with its parameters.
        /// </summary>
        public static void Importer()
        {
            // One factory creates every model object below; each result is cast to its stub type
            // before its properties are set.
            var factory = new AcquisitionFactoryStub();
            // The connector is the root that PrintTree starts from; it is constructed directly
            // rather than through the factory.
            var connector = new BusConnectorStub { Name = "CAN 1", Baudrate = 500000 };
            var ecuList = (EcuConfigurationStub)factory.CreateEcuList();
            connector.AddChild(ecuList);
            // The ECU is created for ProtocolTypes.CAN and joins the list through AddEcu; the list
            // itself hangs under the connector through AddChild.
            var ecu = (EcuStub)factory.CreateEcu(ProtocolTypes.CAN);
            ecu.Name = "EngineControl";
            ecu.Version = "1.2";
            ecuList.AddEcu(ecu);

            // The CAN protocol: the message list, two messages and their signals (as a DBC file gives them).
            var can = (FreeRunningProtocolStub)factory.CreateFreeRunningProtocol(ecu);
            can.Name = "CAN";
            ecu.AddChild(can);
            var messages = (CanMessageListStub)factory.CreateCanMessageList();
            can.AddCanMsgList(messages);
            // Engine gets CAN ID 0x100, length 8 and cycle time 10; Gearbox gets 0x200, length 4
            // and cycle time 100. Describe prints them as "CAN ID 0x100, DLC 8, cycle time 10 ms"
            // and "CAN ID 0x200, DLC 4, cycle time 100 ms".
            var engine = CanMessage(factory, messages, "Engine", 0x100, 8, 10);
            var gearbox = CanMessage(factory, messages, "Gearbox", 0x200, 4, 100);
            // The scaling is attached after CanSignal has already added the signal to its message.
            // EngineSpeed takes factor 0.25 and offset 0, printed as "factor 0.25, offset 0"; the
            // temperatures take factor 1 and offset -40.
            CanSignal(factory, engine, "EngineSpeed", 0, 16, "rpm").OptScaling = FactorOffset(factory, 0.25, 0);
            CanSignal(factory, engine, "CoolantTemp", 16, 8, "degC").OptScaling = FactorOffset(factory, 1, -40);
            // Gear uses start bit 24 and 4 bits of the engine message and has no unit; its value
            // table is built next and only then set as its scaling.
            var gear = CanSignal(factory, engine, "Gear", 24, 4, string.Empty);
            var gears = (VTabScalingStub)factory.CreateVTabScaling(gear);
            // Each entry gets equal SensorMin and SensorMax, so it covers a single raw value.
            // Scaling prints the table as 0='Neutral', 1='First', 2='Second', 15='Reverse',
            // because whole doubles format without decimals.
            foreach (var (value, text) in new[] { (0.0, "Neutral"), (1.0, "First"), (2.0, "Second"), (15.0, "Reverse") })
            {
                var entry = gears.CreateNewEntry();
                entry.SensorMin = value;
                entry.SensorMax = value;
                entry.DisplayText = text;
            }
            gear.OptScaling = gears;
            CanSignal(factory, gearbox, "OilTemp", 0, 8, "degC").OptScaling = FactorOffset(factory, 1, -40);

            // XCP on CAN: a predefined DAQ list with its signals and one ODT whose entries point at them (as an A2L file gives them).
            var xcp = (XcpProtocolCanStub)factory.CreateXcpProtocolCan(ecu);
            xcp.Name = "XCP";
            xcp.CanIDMaster = 0x7E0;
            xcp.CanIDSlave = 0x7E8;
            xcp.MaxCto = 8;
            xcp.MaxDto = 8;
            ecu.AddChild(xcp);
            // The predefined DAQ list wraps a fresh CAN DAQ list from CreateXcpDaqCan; Describe
            // prints its settings as "list 0, event 1, CAN ID 0x7E9".
            var daq = (XcpPredefinedDaqListCanStub)factory.CreateXcpPredefinedDaqList((XcpDaqListCanStub)factory.CreateXcpDaqCan());
            daq.Name = "DAQ 10ms";
            daq.ListNo = 0;
            daq.EventNo = 1;
            daq.CanID = 0x7E9;
            daq.SetSamplePeriod(10);
            xcp.AddDaqList(daq);
            var odt = (OdtStub)factory.CreateOdt();
            daq.AddOdt(odt);
            // Numbers the ODT entries: the post-increment gives Lambda entry 0 and IgnitionAngle
            // entry 1.
            byte entryNumber = 0;
            // Each tuple is one measured value. The same address goes on the XCP signal and on its
            // ODT entry, so the entry refers to the signal; the size is in bytes.
            foreach (var (name, address, size) in new[] { ("Lambda", 0x40001000u, (byte)2), ("IgnitionAngle", 0x40001004u, (byte)1) })
            {
                var signal = (XcpSignalStub)factory.CreateXcpSignal();
                signal.Name = name;
                signal.Address = address;
                // Bytes to bits: Lambda's 2 bytes give 16 bits and IgnitionAngle's 1 byte gives 8.
                signal.BitCount = size * 8;
                daq.AddSignal(signal, false);
                var odtEntry = (OdtEntryStub)factory.CreateOdtEntry();
                odtEntry.EntryNumber = entryNumber++;
                odtEntry.Address = address;
                odtEntry.Size = size;
                odt.AddOdtEntry(odtEntry);
            }

            // The gear is the gearbox's: the importer moves it there.
            engine.MoveSignalToMessage(gear, gearbox);

            // Printing starts at the connector with no indent and runs after the move, so it shows
            // the tree as it stands after the move.
            PrintTree(connector, 0);
        }

        /// <summary>
        /// Creates a message, sets its identity and timing, appends it to the list, and returns it
        /// so that signals can be added to it.
        /// </summary>
        private static CanMessageStub CanMessage(AcquisitionFactoryStub factory, CanMessageListStub messages, string name, uint canId, ushort length, double cycleTime)
        {
            var message = (CanMessageStub)factory.CreateCanMessage();
            message.Name = name;
            message.CanID = canId;
            message.Length = length;
            message.CycleTime = cycleTime;
            messages.AddCanMsg(message);
            return message;
        }

        /// <summary>
        /// Every signal made here has Intel byte order. The signal is added to its message before
        /// it is returned, so the caller only has to set its scaling.
        /// </summary>
        private static CanDBSignalStub CanSignal(AcquisitionFactoryStub factory, CanMessageStub message, string name, int startBit, int bitCount, string unit)
        {
            var signal = (CanDBSignalStub)factory.CreateCanDBSignal();
            signal.Name = name;
            signal.StartBit = startBit;
            signal.BitCount = bitCount;
            signal.ByteOrder = ByteOrder.Intel;
            signal.Unit = unit;
            message.AddSignal(signal);
            return signal;
        }

        /// <summary>
        /// Returns the scaling as IScaling, ready to assign to a signal's OptScaling; nothing is
        /// attached here.
        /// </summary>
        private static IScaling FactorOffset(AcquisitionFactoryStub factory, double factor, double offset)
        {
            var scaling = (FactorOffsetScalingStub)factory.CreateFactorOffsetScaling();
            scaling.Factor = factor;
            scaling.Offset = offset;
            return scaling;
        }

        /// <summary>
        /// Prints the node indented by two spaces per level, then recurses into its children in
        /// their order.
        /// </summary>
        private static void PrintTree(object node, int depth)
        {
            Console.WriteLine(new string(' ', 2 * depth) + Describe(node));
            // An XCP protocol gives its DAQ lists through DaqListList, and any other
            // ParamObjectStub gives GetChildList. An object that is neither gets an empty array,
            // which ends its branch.
            IEnumerable children = node is XcpProtocolStub xcp ? xcp.DaqListList : (node as ParamObjectStub)?.GetChildList() ?? new object[0];
            foreach (var child in children)
            {
                PrintTree(child, depth + 1);
            }
        }

        /// <summary>
        /// Gives one line per model object, chosen by its runtime type. Invariant formats numbers
        /// with the invariant culture, so 0.25 prints with a point in every locale. An object of an
        /// unlisted type prints its type name.
        /// </summary>
        private static string Describe(object node)
        {
            switch (node)
            {
                case BusConnectorStub connector:
                    return Invariant($"bus connector {connector.Name}: baud rate {connector.Baudrate}");
                case EcuConfigurationStub _:
                    return "ECU list";
                case EcuStub ecu:
                    return Invariant($"ECU {ecu.Name}: version {ecu.Version}, {ecu.Protocols.Count} protocols");
                case FreeRunningProtocolStub can:
                    return Invariant($"CAN protocol {can.Name}: baud rate {can.Baudrate}, sample point {can.SamplePoint} %");
                case CanMessageListStub _:
                    return "CAN messages";
                case CanMessageStub message:
                    // X3 gives at least three upper-case hex digits: 0x100 prints as 0x100, and a
                    // CAN ID of 0x7E would print as 0x07E.
                    return Invariant($"message {message.Name}: CAN ID 0x{message.CanID:X3}, DLC {message.Length}, cycle time {message.CycleTime} ms");
                case CanDBSignalStub signal:
                    // The scaling text follows the trailing comma, e.g. "unit 'rpm', factor 0.25,
                    // offset 0".
                    return Invariant($"signal {signal.Name}: start bit {signal.StartBit}, {signal.BitCount} bits, unit '{signal.Unit}', ") + Scaling(signal.OptScaling);
                case XcpProtocolCanStub xcp:
                    return Invariant($"XCP on CAN {xcp.Name}: master CAN ID 0x{xcp.CanIDMaster:X3}, slave CAN ID 0x{xcp.CanIDSlave:X3}, MAX_CTO {xcp.MaxCto}, MAX_DTO {xcp.MaxDto}");
                case XcpPredefinedDaqListCanStub daq:
                    return Invariant($"DAQ list {daq.Name}: list {daq.ListNo}, event {daq.EventNo}, CAN ID 0x{daq.CanID:X3}, sample interval {daq.SampleInterval} ms");
                case XcpSignalStub signal:
                    // X8 pads the address to eight hex digits: 0x40001000 prints as 0x40001000,
                    // and 0x1000 would print as 0x00001000.
                    return Invariant($"XCP signal {signal.Name}: address 0x{signal.Address:X8}, {signal.BitCount} bits, sampling rate {signal.SamplingRate} Hz");
                case OdtStub odt:
                    return Invariant($"ODT {odt.Number}");
                case OdtEntryStub entry:
                    return Invariant($"ODT entry {entry.EntryNumber}: address 0x{entry.Address:X8}, size {entry.Size}");
                default:
                    return node.GetType().Name;
            }
        }

        /// <summary>
        /// Value-table entries print by SensorMin only, factor/offset scalings print both numbers,
        /// and any other scaling prints its type name.
        /// </summary>
        private static string Scaling(IScaling scaling)
        {
            switch (scaling)
            {
                case VTabScalingStub table:
                    return "value table " + string.Join(", ", table.Select(x => Invariant($"{x.SensorMin}='{x.DisplayText}'")));
                case FactorOffsetScalingStub factorOffset:
                    return Invariant($"factor {factorOffset.Factor}, offset {factorOffset.Offset}");
                default:
                    return scaling.GetType().Name;
            }
        }
    }
}
