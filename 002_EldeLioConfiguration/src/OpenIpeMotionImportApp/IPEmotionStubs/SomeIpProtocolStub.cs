/*
 * Provides a shared base for Ethernet protocols that carries a baud rate and an MTU, plus a
 * SOME/IP protocol built on it that owns SOME/IP transport layers as children. Subclasses must
 * supply IsPropertyEditable. Each subclass constructor sets its own defaults after the base
 * constructor has set MTU to 1500.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.Model;

namespace OpenIpeMotionImportApp.IPEmotionStubs;

[SuppressMessage("ReSharper", "UnassignedGetOnlyAutoProperty")]
[ExcludeFromCodeCoverage]
public abstract class EthernetBasedProtocolStub : SignalListStub, IEthernetBasedProtocol
{
    /// <summary>
    /// Protected so subclasses can read or set it directly. Baudrate wraps this same field, which
    /// starts at 100000000.
    /// </summary>
    protected uint baudrate = 100000000;

    public EthernetBasedProtocolStub()
    {
        MTU = 1500;
    }

    public uint Baudrate
    {
        get { return baudrate; }

        set { baudrate = value; }
    }

    public uint MTU { get; set; }

    /// <summary>
    /// Abstract, so each concrete protocol decides its own editable names.
    /// </summary>
    public abstract bool IsPropertyEditable(string propertyType);
}

[SuppressMessage("ReSharper", "UnassignedGetOnlyAutoProperty")]
[ExcludeFromCodeCoverage]
public class SomeIpProtocolStub : EthernetBasedProtocolStub, ISomeIpProtocol
{
    private const string PROPERTY_BAUDRATE = "BaudRate";
    private const string PROPERTY_PROTOCOL_VERSION = "Version";

    public SomeIpProtocolStub()
    {
        Version = 1;
    }

    public byte Version { get; set; }

    /// <summary>
    /// Null when there are no children at all; otherwise only the ISomeIpTransportLayer children
    /// are returned.
    /// </summary>
    public IParamObjectList SomeIpTransportLayerList
    {
        get
        {
            if (childList == null || childList.Count < 1)
                return null;

            return GetChildListWithType(typeof(ISomeIpTransportLayer), false);
        }
    }

    public void AddSomeIpTransportLayer(ISomeIpTransportLayer layerToAdd)
    {
        AddChild(layerToAdd);
    }

    public void RemoveSomeIpTransportLayer(ISomeIpTransportLayer layerToRemove)
    {
        RemoveChild(layerToRemove);
    }

    /// <summary>
    /// Baud rate is editable and version is fixed. Any other name throws NotImplementedException.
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
