// Stand-in for the host's CALVETIX.Shared.Types protocol, DAQ and diagnostic enums: the value names the plug-in uses.
using System;

namespace CALVETIX.Shared.Types
{
    // One flag per protocol (the plug-in treats all flags set as "all protocols").
    [Flags]
    public enum ProtocolTypes
    {
        CC = 1 << 0,
        CAN = 1 << 1,
        CAN_DYNAMIC_PDU = 1 << 2,
        LIN_COM = 1 << 3,
        FLEXRAYAUTOSAR = 1 << 4,
        FLEXRAYELLA = 1 << 5,
        SPI_SLAVE = 1 << 6,
        SPI_SLAVE_PARALLEL = 1 << 7,
        SPI_SLAVE_SERIAL = 1 << 8,
        SPI_SLAVE_TIMEINDEXED = 1 << 9,
        XCP_ON_CAN = 1 << 10,
        XCP_ON_ETH = 1 << 11,
        XCP_ON_TCP_IP = 1 << 12,
        XCP_ON_UDP_IP = 1 << 13,
        XCP_ON_IXXAT_FLEXRAY = 1 << 14
    }

    public enum DaqConsistency
    {
        Odt = 0
    }

    // XCP timestamp units (the XCP codes); UNIT_100US is the older name of DataLink_100us.
    public enum DaqTimestampUnit
    {
        DataLink_1ns = 0,
        DataLink_10ns = 1,
        DataLink_100ns = 2,
        DataLink_1us = 3,
        DataLink_10us = 4,
        DataLink_100us = 5,
        UNIT_100US = DataLink_100us,
        DataLink_1ms = 6,
        DataLink_10ms = 7,
        DataLink_100ms = 8,
        DataLink_1s = 9
    }

    public enum DaqPackedModeGroupedBy
    {
        Element = 0,
        Event
    }

    public enum DaqPackedModeTimeStampType
    {
        STSo = 0,
        STSn
    }

    public enum PacketAlignmentType
    {
        Alignment8 = 0,
        Alignment16,
        Alignment32
    }

    public enum PacketAssignmentType
    {
        Unused = 0
    }

    public enum XcpOnFlexRayHeaderFormatType
    {
        XcpOF_Nax = 0,
        XcpOF_Nax_Fill,
        XcpOF_Nax_Ctr,
        XcpOF_Nax_Fill3,
        XcpOF_Nax_Ctr_Fill2,
        XcpOF_Nax_Len,
        XcpOF_Nax_Ctr_Len,
        XcpOF_Nax_Fill2_Len,
        XcpOF_Nax_Ctr_Fill_Len
    }

    public enum AddressType
    {
    }

    // UDS read services (the service identifiers).
    public enum ServiceJobType
    {
        ReadByDataIdentifier = 0x22,
        DynamicallyDefineDataIdentifier = 0x2C
    }

    public enum JobMode
    {
        ApplPlusCan = 0
    }

    public enum UDSTraceFormat
    {
    }

    public enum TransmissionCategory
    {
        Unknown = 0,
        Slow,
        Normal,
        Fast
    }
}
