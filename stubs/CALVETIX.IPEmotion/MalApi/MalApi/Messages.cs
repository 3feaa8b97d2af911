// Stand-in for the IPEmotion host's MAL API (CALVETIX.IPEmotion.Acquisition.MalApi): the members the plug-in uses.
using System.Collections.Generic;
using CALVETIX.Shared.Types;

namespace CALVETIX.IPEmotion.Acquisition.MalApi
{
    /// <summary>A CAN (or LIN) message from a bus database.</summary>
    public interface IMalMessageCanDb : IMalNode
    {
        uint CanID { get; set; }
        ushort Length { get; set; }
        string Sender { get; }
    }

    public interface IMalMessageJ1939 : IMalNode
    {
        uint CanID { get; }
        ushort Length { get; }
        string Sender { get; }
    }

    public interface IMalFrameFlexRay : IMalNode
    {
        uint FrameID { get; }
        int BaseCycle { get; }
        int CycleRepetition { get; }
        string Sender { get; }
    }

    /// <summary>A PDU inside a CAN message or FlexRay frame.</summary>
    public interface IMalPdu : IMalNode
    {
        uint PduID { get; }
        ByteOrder ByteOrder { get; }
    }

    /// <summary>A PDU of the PDU-over-IP protocol.</summary>
    public interface IMalMessagePdu : IMalNode
    {
        uint MessageID { get; }
    }

    public interface IMalMessageSomeIp : IMalNode
    {
    }

    public interface IMalMessageDlt : IMalNode
    {
        uint MessageId { get; }
        List<IMalSignalDlt> SignalList { get; }
        int SignalSizeDefinitionCount { get; }
        IMalDltSignalSizeDefinition GetSignalSizeDefinition(int index);
    }

    /// <summary>Size definition of one element of a DLT message.</summary>
    public interface IMalDltSignalSizeDefinition
    {
        int BitCount { get; }
        int PrefixedLengthBits { get; }
        StringLengthInfoType StringLengthInfo { get; }
        StringTerminationType StringTermination { get; }
        uint StringMinLength { get; }
        uint StringMaxLength { get; }
    }

    public interface IMalTransportLayerPduIp : IMalNode
    {
        uint Ip4Address { get; }
        ushort PortNumber { get; }
    }

    public interface IMalTransportLayerSomeIpBase : IMalNode
    {
        ushort PortNumber { get; }
    }

    public interface IMalTransportLayerSomeIp : IMalTransportLayerSomeIpBase
    {
        uint Ip4Address { get; }
    }
}
