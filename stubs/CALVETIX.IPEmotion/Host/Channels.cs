// Host stand-in: the channel and signal node kinds (typed properties backed by the node parameter of the same name).
using System;
using System.Collections.Generic;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Types;

namespace CALVETIX.IPEmotion.Host
{
    public class MalChannel : MalNode, IMalChannel
    {
        public DataType DataType { get => Get(nameof(DataType), DataType.Double); set => Set(nameof(DataType), value); }
        public string DisplayIdentifier { get => Get(nameof(DisplayIdentifier), string.Empty); set => Set(nameof(DisplayIdentifier), value); }
        /// <summary>The connector the channel is measured at (its name), unless the project gives one.</summary>
        public string ConnectionInfo => Get(nameof(ConnectionInfo), ((IMalNode)this).GetAncestorOfType(typeof(IMalConnector))?.Name ?? string.Empty);
        public string Source => Get(nameof(Source), string.Empty);
        public bool Cyclic => Get(nameof(Cyclic), false);
        public SpecialTask SpecialTask { get => Get(nameof(SpecialTask), IMalChannel.SpecialTaskType.Invalid); set => Set(nameof(SpecialTask), value); }

        public string PhysicalUnit => Get(nameof(PhysicalUnit), string.Empty);
        public double PhysicalMin { get => Get(nameof(PhysicalMin), 0.0); set => Set(nameof(PhysicalMin), value); }
        public double PhysicalMax { get => Get(nameof(PhysicalMax), 0.0); set => Set(nameof(PhysicalMax), value); }
        public string SensorUnit => Get(nameof(SensorUnit), string.Empty);
        public double SensorMin => Get(nameof(SensorMin), 0.0);
        public double SensorMax => Get(nameof(SensorMax), 0.0);
        public double DisplayMin => Get(nameof(DisplayMin), 0.0);
        public double DisplayMax => Get(nameof(DisplayMax), 0.0);
        public int DigitsAfterDecimalPoint { get => Get(nameof(DigitsAfterDecimalPoint), 0); set => Set(nameof(DigitsAfterDecimalPoint), value); }
        public int DigitsAfterDecimalPointAutomatically => Get(nameof(DigitsAfterDecimalPointAutomatically), 0);

        public string CompuMethod => Get(nameof(CompuMethod), string.Empty);
        public double ScalingFactor => Get(nameof(ScalingFactor), 1.0);
        public double ScalingOffset => Get(nameof(ScalingOffset), 0.0);

        /// <summary>The interpolation table: (sensor value, physical value) points.</summary>
        public List<Tuple<double, double>> InterpolationTable { get; } = new List<Tuple<double, double>>();
        public int InterpolationTableSize => InterpolationTable.Count;

        public void GetInterpolationTablePoint(int index, ref double sensorValue, ref double physicalValue)
        {
            sensorValue = InterpolationTable[index].Item1;
            physicalValue = InterpolationTable[index].Item2;
        }

        public int VerbalTableSize => VerbalTable.Count;
        public string VerbalTableDefaultText => Get(nameof(VerbalTableDefaultText), string.Empty);

        public void GetVerbalTablePoint(int index, ref double min, ref double max, ref string text)
        {
            min = VerbalTable[index].Item1;
            max = VerbalTable[index].Item2;
            text = VerbalTable[index].Item3;
        }

        public event ReferenceChangedEventHandler ReferenceChanged;

        internal void RaiseReferenceChanged(ReferenceChangedEventArgs e)
        {
            ReferenceChanged?.Invoke(this, e);
        }
    }

    public class MalSignal : MalChannel, IMalSignal
    {
        public int StartBit { get => Get(nameof(StartBit), 0); set => Set(nameof(StartBit), value); }
        public int BitCount { get => Get(nameof(BitCount), 0); set => Set(nameof(BitCount), value); }
        public ByteOrder ByteOrder { get => Get(nameof(ByteOrder), ByteOrder.Intel); set => Set(nameof(ByteOrder), value); }
        public double BinaryMin { get => Get(nameof(BinaryMin), 0.0); set => Set(nameof(BinaryMin), value); }
        public double BinaryMax { get => Get(nameof(BinaryMax), 0.0); set => Set(nameof(BinaryMax), value); }
        public SensorMode SensorMode => Get(nameof(SensorMode), SensorMode.MAL_SENSOR_DIRECT);
    }

    public class MalSignalCanDb : MalSignal, IMalSignalCanDb
    {
        /// <summary>The CAN id of the signal's message, unless the project gives one.</summary>
        public uint CanID => Get(nameof(CanID), (ParentMalNode as IMalMessageCanDb)?.CanID ?? 0u);
        public ulong BitMask => Get(nameof(BitMask), 0ul);
        public int UpdateBitPosition => Get(nameof(UpdateBitPosition), -1);
        public string SendConditions => Get(nameof(SendConditions), string.Empty);
        public MultiplexerType MultiplexerType => Get(nameof(MultiplexerType), MultiplexerType.None);
        public int MultiplexerStartBit => Get(nameof(MultiplexerStartBit), 0);
        public uint MultiplexerBitCount => Get(nameof(MultiplexerBitCount), 0u);
        public ByteOrder MultiplexerByteOrder => Get(nameof(MultiplexerByteOrder), ByteOrder.Intel);
        public List<uint> MultiplexerValues { get; } = new List<uint>();
        public List<IMalSignalDataFilter> FilterList { get; } = new List<IMalSignalDataFilter>();
    }

    public class MalSignalJ1939 : MalSignalCanDb, IMalSignalJ1939
    {
        public int SPN => Get(nameof(SPN), 0);
    }

    // The diagnostic signals are J1939 signals too (the plug-in reads their SPN through IMalSignalJ1939).
    public class MalSignalJ1939DiagnosticStatus : MalSignalJ1939, IMalSignalJ1939DiagnosticStatus
    {
    }

    public class MalSignalJ1939DiagnosticFmi : MalSignalJ1939, IMalSignalJ1939DiagnosticFmi
    {
    }

    public class MalSignalJ1939DiagnosticOc : MalSignalJ1939, IMalSignalJ1939DiagnosticOc
    {
    }

    public class MalSignalFlexRay : MalSignal, IMalSignalFlexRay
    {
        public ulong BitMask => Get(nameof(BitMask), 0ul);
        public int UpdateBitPosition => Get(nameof(UpdateBitPosition), -1);
        public string SendConditions => Get(nameof(SendConditions), string.Empty);
        public MultiplexerType MultiplexerType => Get(nameof(MultiplexerType), MultiplexerType.None);
        public int MultiplexerStartBit => Get(nameof(MultiplexerStartBit), 0);
        public uint MultiplexerBitCount => Get(nameof(MultiplexerBitCount), 0u);
        public ByteOrder MultiplexerByteOrder => Get(nameof(MultiplexerByteOrder), ByteOrder.Intel);
        public List<uint> MultiplexerValues { get; } = new List<uint>();
        public List<IMalSignalDataFilter> FilterList { get; } = new List<IMalSignalDataFilter>();
        public List<IMalSignalFlexRayMultiCycle> CycleList { get; } = new List<IMalSignalFlexRayMultiCycle>();
    }

    public class MalSignalPdu : MalSignal, IMalSignalPdu
    {
        public ulong BitMask => Get(nameof(BitMask), 0ul);
        public int UpdateBitPosition => Get(nameof(UpdateBitPosition), -1);
    }

    public class MalSignalSomeIp : MalSignal, IMalSignalSomeIp
    {
        public uint MessageID => Get(nameof(MessageID), 0u);
    }

    public class MalSignalDlt : MalSignal, IMalSignalDlt
    {
        public ulong BitMask => Get(nameof(BitMask), 0ul);
        public StringEncodingType StringEncoding => Get(nameof(StringEncoding), StringEncodingType.None);
        public StringLengthInfoType StringLengthInfo => Get(nameof(StringLengthInfo), StringLengthInfoType.None);
        public StringTerminationType StringTermination => Get(nameof(StringTermination), StringTerminationType.None);
    }

    public class MalSignalCcp : MalSignal, IMalSignalCcp
    {
        public uint Address => Get(nameof(Address), 0u);
        public byte AddressExt => Get(nameof(AddressExt), (byte)0);
        public ulong BitMask => Get(nameof(BitMask), 0ul);
        public BitOperationMode BitOperationMode => Get(nameof(BitOperationMode), BitOperationMode.DEACTIVATED);
        public int ShiftCount => Get(nameof(ShiftCount), 0);
        public bool SignExtend => Get(nameof(SignExtend), false);
    }

    public class MalSignalXcp : MalSignal, IMalSignalXcp
    {
        public uint Address => Get(nameof(Address), 0u);
        public byte AddressExt => Get(nameof(AddressExt), (byte)0);
        public ulong BitMask => Get(nameof(BitMask), 0ul);
        public BitOperationMode BitOperationMode => Get(nameof(BitOperationMode), BitOperationMode.DEACTIVATED);
        public int ShiftCount => Get(nameof(ShiftCount), 0);
        public bool SignExtend => Get(nameof(SignExtend), false);
    }

    public class MalSignalUds : MalSignal, IMalSignalUds
    {
        public uint Address => Get(nameof(Address), 0u);
        public ServiceJobType ReadService => Get(nameof(ReadService), ServiceJobType.ReadByDataIdentifier);
    }

    public class MalSignalKwpOnCan : MalSignal, IMalSignalKwpOnCan
    {
        public uint Address => Get(nameof(Address), 0u);
    }
}
