// Host stand-in: the bus message, frame, PDU and transport layer node kinds (typed properties backed by the node parameter of the same name).
using System.Collections.Generic;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Types;

namespace CALVETIX.IPEmotion.Host
{
    public class MalMessageCanDb : MalNode, IMalMessageCanDb
    {
        public uint CanID { get => Get(nameof(CanID), 0u); set => Set(nameof(CanID), value); }
        public ushort Length { get => Get(nameof(Length), (ushort)8); set => Set(nameof(Length), value); }
        public string Sender => Get(nameof(Sender), string.Empty);
    }

    public class MalMessageJ1939 : MalNode, IMalMessageJ1939
    {
        public uint CanID => Get(nameof(CanID), 0u);
        public ushort Length => Get(nameof(Length), (ushort)8);
        public string Sender => Get(nameof(Sender), string.Empty);
    }

    public class MalFrameFlexRay : MalNode, IMalFrameFlexRay
    {
        public uint FrameID => Get(nameof(FrameID), 0u);
        public int BaseCycle => Get(nameof(BaseCycle), 0);
        public int CycleRepetition => Get(nameof(CycleRepetition), 1);
        public string Sender => Get(nameof(Sender), string.Empty);
    }

    public class MalPdu : MalNode, IMalPdu
    {
        public uint PduID => Get(nameof(PduID), 0u);
        public ByteOrder ByteOrder => Get(nameof(ByteOrder), ByteOrder.Intel);
    }

    public class MalMessagePdu : MalNode, IMalMessagePdu
    {
        public uint MessageID => Get(nameof(MessageID), 0u);
    }

    public class MalMessageSomeIp : MalNode, IMalMessageSomeIp
    {
    }

    public class MalMessageDlt : MalNode, IMalMessageDlt
    {
        public uint MessageId => Get(nameof(MessageId), 0u);

        /// <summary>The DLT signals among the children.</summary>
        public List<IMalSignalDlt> SignalList => ChildMalNodeList.OfType<IMalSignalDlt>().ToList();

        public List<IMalDltSignalSizeDefinition> SignalSizeDefinitions { get; } = new List<IMalDltSignalSizeDefinition>();
        public int SignalSizeDefinitionCount => SignalSizeDefinitions.Count;

        public IMalDltSignalSizeDefinition GetSignalSizeDefinition(int index)
        {
            return SignalSizeDefinitions[index];
        }
    }

    public class MalTransportLayerPduIp : MalNode, IMalTransportLayerPduIp
    {
        public uint Ip4Address => Get(nameof(Ip4Address), 0u);
        public ushort PortNumber => Get(nameof(PortNumber), (ushort)0);
    }

    public class MalTransportLayerSomeIpBase : MalNode, IMalTransportLayerSomeIpBase
    {
        public ushort PortNumber => Get(nameof(PortNumber), (ushort)0);
    }

    public class MalTransportLayerSomeIp : MalTransportLayerSomeIpBase, IMalTransportLayerSomeIp
    {
        public uint Ip4Address => Get(nameof(Ip4Address), 0u);
    }
}
