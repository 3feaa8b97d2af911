/*
 * Describes a PDU-over-Ethernet protocol that owns transport layers as children. The base
 * constructor runs first and sets MTU to 1500, and the baud rate field already starts at
 * 100000000. Version then becomes 1.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.Model;

namespace OpenIpeMotionImportApp.IPEmotionStubs;

[SuppressMessage("ReSharper", "UnassignedGetOnlyAutoProperty")]
[ExcludeFromCodeCoverage]
public class PduProtocolStub : EthernetBasedProtocolStub, IPduProtocol
{
    private const string PROPERTY_BAUDRATE = "BaudRate";
    private const string PROPERTY_PROTOCOL_VERSION = "Version";

    public PduProtocolStub()
    {
        Version = 1;
    }

    public byte Version { get; set; }

    /// <summary>
    /// Null when there are no children; otherwise only the IPduIpTransportLayer children are
    /// returned.
    /// </summary>
    public IParamObjectList TransportLayerList
    {
        get
        {
            if (childList == null || childList.Count < 1)
                return null;

            return GetChildListWithType(typeof(IPduIpTransportLayer), false);
        }
    }

    public void AddTransportLayer(IPduIpTransportLayer layerToAdd)
    {
        AddChild(layerToAdd);
    }

    public void RemoveTransportLayer(IPduIpTransportLayer layerToRemove)
    {
        RemoveChild(layerToRemove);
    }

    /// <summary>
    /// The baud rate may be edited and the version may not. Any other name throws
    /// NotImplementedException.
    /// </summary>
    public override bool IsPropertyEditable(string propertyType)
    {
        switch (propertyType)
        {
            case PROPERTY_BAUDRATE:
                return true;

            case PROPERTY_PROTOCOL_VERSION:
                return false;

            default:
                throw new NotImplementedException(string.Format("Unsupported Property: {0}", propertyType));
        }
    }
}
