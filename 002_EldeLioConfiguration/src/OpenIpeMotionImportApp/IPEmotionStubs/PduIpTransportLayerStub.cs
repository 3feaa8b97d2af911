/*
 * Models one IP transport layer of a PDU protocol. Address and port settings are plain values, PDU
 * messages are stored as children of the base list, and MessageList returns them filtered by type.
 * The address type comes from the constructor argument but stays settable afterwards.
 * IsPropertyEditable knows only four property names.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.Model;
using CALVETIX.Shared.Types;

namespace OpenIpeMotionImportApp.IPEmotionStubs;

[SuppressMessage("ReSharper", "UnassignedGetOnlyAutoProperty")]
[ExcludeFromCodeCoverage]
public class PduIpTransportLayerStub : SignalListStub, IPduIpTransportLayer
{
    private const string PROPERTY_TRANSPORT_LAYER_TYPE = "TransportLayerType";
    private const string PROPERTY_IP4_ADDRESS = "Ip4Address";
    private const string PROPERTY_PORT_NUMBER = "PortNumber";
    private const string PROPERTY_IP4_SUBNET_MASK = "Ip4SubNetMask";

    public PduIpTransportLayerStub(EthernetAddressType ipType)
    {
        AddressType = ipType;
    }

    public EthernetTransportLayerType TransportLayerType { get; set; }
    public EthernetAddressSource AddressSource { get; set; }

    public EthernetAddressType AddressType { get; set; }

    public bool DynamicallyAssignedPortNumber { get; set; }

    /// <summary>
    /// Returns null rather than an empty list when there are no children at all, so callers must
    /// null-check. Otherwise it asks the base for children of type IPduMessage.
    /// </summary>
    public IParamObjectList MessageList
    {
        get
        {
            if (childList == null || childList.Count < 1)
                return null;

            return GetChildListWithType(typeof(IPduMessage), false);
        }
    }

    public uint[] ContainerPduIds { get; set; }
    public PduHeaderType ContainerPduHeaderType { get; set; }

    public void AddMessage(IPduMessage msgToAdd)
    {
        AddChild(msgToAdd);
    }

    public void RemoveMessage(IPduMessage msgToRemove)
    {
        RemoveChild(msgToRemove);
    }

    public uint Ip4Address { get; set; }
    public uint Ip4SubNetMask { get; set; }

    public byte[] Ip6Address { get; set; }
    public int Ip6PrefixLength { get; set; }

    public ushort PortNumber { get; set; }

    public bool IsPropertyEditable(string propertyType)
    {
        switch (propertyType)
        {
            case PROPERTY_TRANSPORT_LAYER_TYPE:
            case PROPERTY_IP4_ADDRESS:
            case PROPERTY_PORT_NUMBER:
                return true;

            // The subnet mask is read-only while the type, address and port are editable. Any
            // other name, including the IPv6 fields, throws.
            case PROPERTY_IP4_SUBNET_MASK:
                return false;

            default:
                throw new NotImplementedException(string.Format("Unsupported Property: {0}", propertyType));
        }
    }
}
