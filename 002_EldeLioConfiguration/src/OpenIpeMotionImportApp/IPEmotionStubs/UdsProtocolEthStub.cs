/*
 * Defines an Ethernet variant of the UDS protocol and a PDU message. The UDS type adds an MTU that
 * starts at 1500, along with DoIP addressing, timing and retry values as plain properties, and
 * leaves every editability decision to UdsProtocolStub. The PDU message keeps its signals as
 * children of the base list. It derives service, method and event flag from MessageId and can move
 * a signal to another message.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;

namespace OpenIpeMotionImportApp.IPEmotionStubs;

[SuppressMessage("ReSharper", "UnassignedGetOnlyAutoProperty")]
[ExcludeFromCodeCoverage]
public class UdsProtocolEthStub : UdsProtocolStub, IUdsProtocolEth
{
    /// <summary>
    /// Every new instance starts with 1500 through this initializer.
    /// </summary>
    public uint MTU { get; set; } = 1500;

    public uint DoIPLogicalFunctionalAddress { get; set; }
    public uint DoIPLogicalGatewayAddress { get; set; }
    public uint DoIPLogicalTesterAddress { get; set; }
    public uint DoIPRoutingActivationTimeout { get; set; }
    public uint DoIPRoutingActivationType { get; set; }
    public uint DoIPLogicalEcuAddress { get; set; }
    public uint DoIPSecondaryLogicalECUResponseAddress { get; set; }
    public string ECULayerShortName { get; set; }
    public uint DoIPNumberOfRetries { get; set; }
    public uint DoIPDiagnosticAckTimeout { get; set; }
    public uint DoIPRetryPeriod { get; set; }

    /// <summary>
    /// Adds no names of its own; every answer, including any exception, comes from UdsProtocolStub.
    /// </summary>
    public override bool IsPropertyEditable(string propertyType)
    {
        return base.IsPropertyEditable(propertyType);
    }
}

[SuppressMessage("ReSharper", "UnassignedGetOnlyAutoProperty")]
[ExcludeFromCodeCoverage]
public class PduMessageStub : SignalListStub, IPduMessageImporter
{
    private const string PROPERTY_COMMENT = "Comment";
    private const string PROPERTY_LENGTH = "Length";
    private const string PROPERTY_CYCLE_TIME = "CycleTime";
    private const string PROPERTY_CYCLIC = "Cyclic";
    private const string PROPERTY_MESSAGE_ID = "MessageIdentifier";

    /// <summary>
    /// New messages start as cyclic, and CycleTime stays 0 until set.
    /// </summary>
    internal PduMessageStub()
    {
        Cyclic = true;
    }

    public uint MessageId { get; set; }

    /// <summary>
    /// Uses the same bit split as the SOME/IP message. For example, MessageId 0x00108005 gives
    /// ServiceId 0x0010, MethodId 5 and IsEventOrField true.
    /// </summary>
    public ushort ServiceId => (ushort)(MessageId >> 16);

    public ushort MethodId => (ushort)(MessageId & 0x7FFF);

    public bool IsEventOrField => (MessageId & 0x8000) != 0;

    public uint Length { get; set; }

    public void AddSignal(IPduSignal signal)
    {
        AddChild(signal);
    }

    public void RemoveSignal(IPduSignal signal)
    {
        RemoveChild(signal);
    }

    public string Comment { get; set; }
    public double CycleTime { get; set; }
    public bool Cyclic { get; set; }
    public string Sender { get; set; }
    public string ReceiverNames { get; set; }

    /// <summary>
    /// Removes the signal from this message first, then adds it through the destination's own
    /// AddSignal. If the destination is this message, the signal is removed and added back.
    /// </summary>
    public void MoveSignalToMessage(IPduSignal signal, IPduMessage destinationMessage)
    {
        RemoveSignal(signal);
        destinationMessage.AddSignal(signal);
    }

    /// <summary>
    /// Virtual so derived messages can change the answers. Comment, length, cyclic and cycle time
    /// are editable, the message identifier is fixed, and any other name throws
    /// NotImplementedException.
    /// </summary>
    public virtual bool IsPropertyEditable(string propertyType)
    {
        switch (propertyType)
        {
            case PROPERTY_COMMENT:
            case PROPERTY_LENGTH:
            case PROPERTY_CYCLIC:
            case PROPERTY_CYCLE_TIME:
                return true;

            case PROPERTY_MESSAGE_ID:
                return false;

            default:
                throw new NotImplementedException(string.Format("Unsupported Property: {0}", propertyType));
        }
    }
}
