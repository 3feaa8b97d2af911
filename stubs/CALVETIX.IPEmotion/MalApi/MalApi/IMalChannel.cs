// Stand-in for the IPEmotion host's MAL API (CALVETIX.IPEmotion.Acquisition.MalApi): the members the plug-in uses.
using System.Collections.Generic;
using CALVETIX.Shared.Types;

namespace CALVETIX.IPEmotion.Acquisition.MalApi
{
    /// <summary>A measurement channel (any node that yields a signal value).</summary>
    public interface IMalChannel : IMalNode
    {
        DataType DataType { get; set; }
        string DisplayIdentifier { get; set; }
        string ConnectionInfo { get; }
        string Source { get; }
        bool Cyclic { get; }
        SpecialTask SpecialTask { get; set; }

        string PhysicalUnit { get; }
        double PhysicalMin { get; set; }
        double PhysicalMax { get; set; }
        string SensorUnit { get; }
        double SensorMin { get; }
        double SensorMax { get; }
        double DisplayMin { get; }
        double DisplayMax { get; }
        int DigitsAfterDecimalPoint { get; set; }
        int DigitsAfterDecimalPointAutomatically { get; }

        string CompuMethod { get; }
        double ScalingFactor { get; }
        double ScalingOffset { get; }
        int InterpolationTableSize { get; }
        void GetInterpolationTablePoint(int index, ref double sensorValue, ref double physicalValue);
        int VerbalTableSize { get; }
        string VerbalTableDefaultText { get; }
        void GetVerbalTablePoint(int index, ref double min, ref double max, ref string text);

        /// <summary>Raised when the reference (name path) of a channel changes.</summary>
        event ReferenceChangedEventHandler ReferenceChanged;

        /// <summary>Name of an older API revision for the "no special task" value.</summary>
        public static class SpecialTaskType
        {
            public const SpecialTask Invalid = 0;
        }
    }

    /// <summary>A channel decoded from raw data (bus, ECU or hardware input).</summary>
    public interface IMalSignal : IMalChannel
    {
        int StartBit { get; set; }
        int BitCount { get; set; }
        ByteOrder ByteOrder { get; set; }
        double BinaryMin { get; set; }
        double BinaryMax { get; set; }
        SensorMode SensorMode { get; }
    }

    /// <summary>A CAN (or LIN) signal from a bus database.</summary>
    public interface IMalSignalCanDb : IMalSignal
    {
        uint CanID { get; }
        ulong BitMask { get; }
        int UpdateBitPosition { get; }
        string SendConditions { get; }
        MultiplexerType MultiplexerType { get; }
        int MultiplexerStartBit { get; }
        uint MultiplexerBitCount { get; }
        ByteOrder MultiplexerByteOrder { get; }
        List<uint> MultiplexerValues { get; }
        List<IMalSignalDataFilter> FilterList { get; }
    }

    public interface IMalSignalJ1939 : IMalSignalCanDb
    {
        int SPN { get; }
    }

    public interface IMalSignalJ1939DiagnosticStatus : IMalSignal
    {
    }

    public interface IMalSignalJ1939DiagnosticFmi : IMalSignal
    {
    }

    public interface IMalSignalJ1939DiagnosticOc : IMalSignal
    {
    }

    public interface IMalSignalFlexRay : IMalSignal
    {
        ulong BitMask { get; }
        int UpdateBitPosition { get; }
        string SendConditions { get; }
        MultiplexerType MultiplexerType { get; }
        int MultiplexerStartBit { get; }
        uint MultiplexerBitCount { get; }
        ByteOrder MultiplexerByteOrder { get; }
        List<uint> MultiplexerValues { get; }
        List<IMalSignalDataFilter> FilterList { get; }
        List<IMalSignalFlexRayMultiCycle> CycleList { get; }
    }

    /// <summary>One (base cycle, repetition) pair of a FlexRay signal sent in several cycles.</summary>
    public interface IMalSignalFlexRayMultiCycle
    {
        int BaseCycle { get; }
        int CycleRepetition { get; }
    }

    /// <summary>A multiplexer condition of a bus signal.</summary>
    public interface IMalSignalDataFilter
    {
        int FilterIndex { get; }
        ulong FilterMask { get; }
        ulong FilterValue { get; }
    }

    public interface IMalSignalPdu : IMalSignal
    {
        ulong BitMask { get; }
        int UpdateBitPosition { get; }
    }

    public interface IMalSignalSomeIp : IMalSignal
    {
        uint MessageID { get; }
    }

    public interface IMalSignalDlt : IMalSignal
    {
        ulong BitMask { get; }
        StringEncodingType StringEncoding { get; }
        StringLengthInfoType StringLengthInfo { get; }
        StringTerminationType StringTermination { get; }
    }

    public interface IMalSignalCcp : IMalSignal
    {
        uint Address { get; }
        byte AddressExt { get; }
        ulong BitMask { get; }
        BitOperationMode BitOperationMode { get; }
        int ShiftCount { get; }
        bool SignExtend { get; }
    }

    public interface IMalSignalXcp : IMalSignal
    {
        uint Address { get; }
        byte AddressExt { get; }
        ulong BitMask { get; }
        BitOperationMode BitOperationMode { get; }
        int ShiftCount { get; }
        bool SignExtend { get; }
    }

    public interface IMalSignalUds : IMalSignal
    {
        uint Address { get; }
        ServiceJobType ReadService { get; }
    }

    public interface IMalSignalKwpOnCan : IMalSignal
    {
        uint Address { get; }
    }
}
