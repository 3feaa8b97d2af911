// Stand-in for the IPEmotion host's MAL API (CALVETIX.IPEmotion.Acquisition.MalApi): the members the plug-in uses.
using System.Collections.Generic;
using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.Types;

namespace CALVETIX.IPEmotion.Acquisition.MalApi
{
    /// <summary>An ECU communication protocol node (station).</summary>
    public interface IMalProtocol : IMalNode
    {
    }

    /// <summary>CCP protocol. (The host spells the name this way.)</summary>
    public interface IMalProtcolCcp : IMalProtocol
    {
        uint StationID { get; }
        uint CRO { get; }
        uint DTO { get; }
        ByteOrder ByteOrder { get; }
        AddressExtensionType AddrExtensionType { get; }
        bool BytesOnly { get; }
        bool UseOptionalCmds { get; }
        List<byte> OptionalCmdList { get; }
        bool UseEpk { get; }
        bool UseSeedAndKey { get; }
        string SeedAndKeyFilename { get; }
    }

    public interface IMalProtocolXcp : IMalProtocol
    {
        int DaqConfigType { get; }
        int IdentificationFieldType { get; }
        int OptimizationType { get; }
        int AddrExtensionType { get; }
        int OverloadIndicationType { get; }
        int TimeStampSize { get; }
        bool TimeStampFixed { get; }
        DaqTimestampUnit TimeStampResolution { get; }
        int TimeStampTicks { get; }
        bool ResumeOn { get; }
        bool ResumeOnSupported { get; }
        bool StoreDaqSupported { get; }
        bool PrescalerSupported { get; }
        bool PidOffSupported { get; }
        int MinDaq { get; }
        int MaxDaq { get; }
        int MaxOdtEntrySizeDaq { get; }
        int GranularityOdtEntrySizeDaq { get; }
        int CmdTimeout { get; }
        int WaitTimeAfterError { get; }
        List<byte> OptionalCmdList { get; }
        bool UseEpk { get; }
        bool UseSeedAndKey { get; }
        string SeedAndKeyFilename { get; }
    }

    public interface IMalProtocolXcpCan : IMalProtocolXcp
    {
        uint CanIDMaster { get; }
        uint CanIDSlave { get; }
        bool MaxDlcRequired { get; }
    }

    public interface IMalProtocolXcpCanFd : IMalProtocolXcpCan
    {
        int FdMaxDlc { get; }
        bool FdMaxDlcRequired { get; }
    }

    public interface IMalProtocolXcpUdp : IMalProtocolXcp
    {
        uint DestinationIpAddress { get; }
        ushort DestPort { get; }
    }

    public interface IMalProtocolXcpEthernet : IMalProtocolXcpUdp
    {
        uint SourceIpAddress { get; }
    }

    public interface IMalProtocolXcpFlexRay : IMalProtocolXcp
    {
        XcpOnFlexRayHeaderFormatType HeaderFormat { get; }
        PacketAlignmentType PacketAlignment { get; }
        int Nax { get; }
        IXcpProtocolFlexRayBuffer InitialCommandBuffer { get; }
        IXcpProtocolFlexRayBuffer InitialCommandResponseOrErrorBuffer { get; }
        List<IXcpProtocolFlexRayBuffer> PoolBufferList { get; }
    }

    public interface IMalProtocolUds : IMalProtocol
    {
        uint AddressingMode { get; }
        uint EcuAddr { get; }
        uint TesterAddr { get; }
        uint TesterTxCanID { get; }
        uint TesterRxCanID { get; }
        uint FirstDynamicallyDefinableLocalId { get; }
        uint MaxDynamicallyDefinableLocalIds { get; }
    }

    /// <summary>KWP2000-on-CAN protocol. (The host spells the name this way.)</summary>
    public interface IMalProtcolKwpOnCan : IMalProtocol
    {
        uint AddressingMode { get; }
        uint EcuAddr { get; }
        uint TesterAddr { get; }
        uint TesterTxCanID { get; }
        uint TesterRxCanID { get; }
    }

    public interface IMalProtocolDltTcp : IMalProtocol
    {
        string EcuId { get; }
        uint IpAddress { get; }
        ushort PortNumber { get; }
        DltMessageLogLevelType LogLevel { get; }
        bool TraceStatus { get; }
    }

    public interface IMalProtocolDltUdp : IMalProtocol
    {
        string EcuId { get; }
        IPAddressType IpAddressType { get; set; }
        uint IpAddress { get; }
        byte[] IPv6Address { get; set; }
        ushort PortNumber { get; }
        DltMessageLogLevelType LogLevel { get; }
        bool TraceStatus { get; }
    }

    public interface IMalProtocolPdu : IMalProtocol
    {
    }
}
