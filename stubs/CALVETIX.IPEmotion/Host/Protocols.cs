// Host stand-in: the ECU protocol node kinds (typed properties backed by the node parameter of the same name).
using System.Collections.Generic;
using CALVETIX.Acquisition.Model;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Types;

namespace CALVETIX.IPEmotion.Host
{
    public class MalProtocol : MalNode, IMalProtocol
    {
    }

    /// <summary>CCP protocol (named like the host's interface IMalProtcolCcp).</summary>
    public class MalProtcolCcp : MalProtocol, IMalProtcolCcp
    {
        public uint StationID => Get(nameof(StationID), 0u);
        public uint CRO => Get(nameof(CRO), 0u);
        public uint DTO => Get(nameof(DTO), 0u);
        public ByteOrder ByteOrder => Get(nameof(ByteOrder), ByteOrder.Intel);
        public AddressExtensionType AddrExtensionType => Get(nameof(AddrExtensionType), AddressExtensionType.FIXED_DAQ);
        public bool BytesOnly => Get(nameof(BytesOnly), false);
        public bool UseOptionalCmds => Get(nameof(UseOptionalCmds), false);
        public List<byte> OptionalCmdList { get; } = new List<byte>();
        public bool UseEpk => Get(nameof(UseEpk), false);
        public bool UseSeedAndKey => Get(nameof(UseSeedAndKey), false);
        public string SeedAndKeyFilename => Get(nameof(SeedAndKeyFilename), string.Empty);
    }

    public class MalProtocolXcp : MalProtocol, IMalProtocolXcp
    {
        public int DaqConfigType => Get(nameof(DaqConfigType), 0);
        public int IdentificationFieldType => Get(nameof(IdentificationFieldType), 0);
        public int OptimizationType => Get(nameof(OptimizationType), 0);
        public int AddrExtensionType => Get(nameof(AddrExtensionType), 0);
        public int OverloadIndicationType => Get(nameof(OverloadIndicationType), 0);
        public int TimeStampSize => Get(nameof(TimeStampSize), 0);
        public bool TimeStampFixed => Get(nameof(TimeStampFixed), false);
        public DaqTimestampUnit TimeStampResolution => Get(nameof(TimeStampResolution), DaqTimestampUnit.DataLink_1us);
        public int TimeStampTicks => Get(nameof(TimeStampTicks), 1);
        public bool ResumeOn => Get(nameof(ResumeOn), false);
        public bool ResumeOnSupported => Get(nameof(ResumeOnSupported), false);
        public bool StoreDaqSupported => Get(nameof(StoreDaqSupported), false);
        public bool PrescalerSupported => Get(nameof(PrescalerSupported), false);
        public bool PidOffSupported => Get(nameof(PidOffSupported), false);
        public int MinDaq => Get(nameof(MinDaq), 0);
        public int MaxDaq => Get(nameof(MaxDaq), 0);
        public int MaxOdtEntrySizeDaq => Get(nameof(MaxOdtEntrySizeDaq), 0);
        public int GranularityOdtEntrySizeDaq => Get(nameof(GranularityOdtEntrySizeDaq), 1);
        public int CmdTimeout => Get(nameof(CmdTimeout), 0);
        public int WaitTimeAfterError => Get(nameof(WaitTimeAfterError), 0);
        public List<byte> OptionalCmdList { get; } = new List<byte>();
        public bool UseEpk => Get(nameof(UseEpk), false);
        public bool UseSeedAndKey => Get(nameof(UseSeedAndKey), false);
        public string SeedAndKeyFilename => Get(nameof(SeedAndKeyFilename), string.Empty);
    }

    public class MalProtocolXcpCan : MalProtocolXcp, IMalProtocolXcpCan
    {
        public uint CanIDMaster => Get(nameof(CanIDMaster), 0u);
        public uint CanIDSlave => Get(nameof(CanIDSlave), 0u);
        public bool MaxDlcRequired => Get(nameof(MaxDlcRequired), false);
    }

    public class MalProtocolXcpCanFd : MalProtocolXcpCan, IMalProtocolXcpCanFd
    {
        public int FdMaxDlc => Get(nameof(FdMaxDlc), 64);
        public bool FdMaxDlcRequired => Get(nameof(FdMaxDlcRequired), false);
    }

    public class MalProtocolXcpUdp : MalProtocolXcp, IMalProtocolXcpUdp
    {
        public uint DestinationIpAddress => Get(nameof(DestinationIpAddress), 0u);
        public ushort DestPort => Get(nameof(DestPort), (ushort)0);
    }

    public class MalProtocolXcpEthernet : MalProtocolXcpUdp, IMalProtocolXcpEthernet
    {
        public uint SourceIpAddress => Get(nameof(SourceIpAddress), 0u);
    }

    public class MalProtocolXcpFlexRay : MalProtocolXcp, IMalProtocolXcpFlexRay
    {
        public XcpOnFlexRayHeaderFormatType HeaderFormat => Get(nameof(HeaderFormat), XcpOnFlexRayHeaderFormatType.XcpOF_Nax);
        public PacketAlignmentType PacketAlignment => Get(nameof(PacketAlignment), PacketAlignmentType.Alignment8);
        public int Nax => Get(nameof(Nax), 0);
        public IXcpProtocolFlexRayBuffer InitialCommandBuffer { get; set; }
        public IXcpProtocolFlexRayBuffer InitialCommandResponseOrErrorBuffer { get; set; }
        public List<IXcpProtocolFlexRayBuffer> PoolBufferList { get; } = new List<IXcpProtocolFlexRayBuffer>();
    }

    public class MalProtocolUds : MalProtocol, IMalProtocolUds
    {
        public uint AddressingMode => Get(nameof(AddressingMode), 0u);
        public uint EcuAddr => Get(nameof(EcuAddr), 0u);
        public uint TesterAddr => Get(nameof(TesterAddr), 0u);
        public uint TesterTxCanID => Get(nameof(TesterTxCanID), 0u);
        public uint TesterRxCanID => Get(nameof(TesterRxCanID), 0u);
        public uint FirstDynamicallyDefinableLocalId => Get(nameof(FirstDynamicallyDefinableLocalId), 0u);
        public uint MaxDynamicallyDefinableLocalIds => Get(nameof(MaxDynamicallyDefinableLocalIds), 0u);
    }

    /// <summary>KWP2000-on-CAN protocol (named like the host's interface IMalProtcolKwpOnCan).</summary>
    public class MalProtcolKwpOnCan : MalProtocol, IMalProtcolKwpOnCan
    {
        public uint AddressingMode => Get(nameof(AddressingMode), 0u);
        public uint EcuAddr => Get(nameof(EcuAddr), 0u);
        public uint TesterAddr => Get(nameof(TesterAddr), 0u);
        public uint TesterTxCanID => Get(nameof(TesterTxCanID), 0u);
        public uint TesterRxCanID => Get(nameof(TesterRxCanID), 0u);
    }

    public class MalProtocolDltTcp : MalProtocol, IMalProtocolDltTcp
    {
        public string EcuId => Get(nameof(EcuId), string.Empty);
        public uint IpAddress => Get(nameof(IpAddress), 0u);
        public ushort PortNumber => Get(nameof(PortNumber), (ushort)3490);
        public DltMessageLogLevelType LogLevel => Get(nameof(LogLevel), default(DltMessageLogLevelType));
        public bool TraceStatus => Get(nameof(TraceStatus), false);
    }

    public class MalProtocolDltUdp : MalProtocol, IMalProtocolDltUdp
    {
        public string EcuId => Get(nameof(EcuId), string.Empty);
        public IPAddressType IpAddressType { get => Get(nameof(IpAddressType), IPAddressType.IPv4); set => Set(nameof(IpAddressType), value); }
        public uint IpAddress => Get(nameof(IpAddress), 0u);
        /// <summary>The IPv6 address (a byte array, so a plain property rather than a parameter).</summary>
        public byte[] IPv6Address { get; set; } = new byte[16];
        public ushort PortNumber => Get(nameof(PortNumber), (ushort)3490);
        public DltMessageLogLevelType LogLevel => Get(nameof(LogLevel), default(DltMessageLogLevelType));
        public bool TraceStatus => Get(nameof(TraceStatus), false);
    }

    public class MalProtocolPdu : MalProtocol, IMalProtocolPdu
    {
    }
}
