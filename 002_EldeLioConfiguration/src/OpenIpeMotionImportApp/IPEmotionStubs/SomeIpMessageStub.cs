/*
 * Models a SOME/IP message for import. Header words are stored whole and split into their parts by
 * computed properties. Signals are kept as children of the base list and can be moved to another
 * message. Which properties are editable is decided by fixed names.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.Model;

namespace OpenIpeMotionImportApp.IPEmotionStubs;

[SuppressMessage("ReSharper", "UnassignedGetOnlyAutoProperty")]
[ExcludeFromCodeCoverage]
public class SomeIpMessageStub : SignalListStub, ISomeIpMessageImporter
{
    private const string PROPERTY_COMMENT = "Comment";
    private const string PROPERTY_LENGTH = "Length";
    private const string PROPERTY_CYCLE_TIME = "CycleTime";
    private const string PROPERTY_CYCLIC = "Cyclic";
    private const string PROPERTY_MESSAGE_ID = "MessageIdentifier";

    /// <summary>
    /// New messages start as cyclic; CycleTime stays 0 until set.
    /// </summary>
    internal SomeIpMessageStub()
    {
        Cyclic = true;
    }

    /// <summary>
    /// Always null for this type.
    /// </summary>
    public ISomeIpMessageDefinition MessageDefinition => null;

    public uint MessageId { get; set; }

    /// <summary>
    /// Takes the upper 16 bits; for example, MessageId 0x12348001 gives ServiceId 0x1234.
    /// </summary>
    public ushort ServiceId => (ushort)(MessageId >> 16);

    /// <summary>
    /// Keeps only the low 15 bits, so 0x12348001 gives MethodId 1. Bit 15 is read separately by
    /// IsEventOrField, which is true for that value.
    /// </summary>
    public ushort MethodId => (ushort)(MessageId & 0x7FFF);

    public bool IsEventOrField => (MessageId & 0x8000) != 0;
    public uint Length { get; set; }

    public uint RequestId { get; set; }

    /// <summary>
    /// Splits RequestId into halves; for example, 0x00050007 gives ClientId 5 and SessionId 7.
    /// </summary>
    public ushort ClientId => (ushort)(RequestId >> 16);
    public ushort SessionId => (ushort)(RequestId & 0xFFFF);

    public byte ProtocolVersion { get; set; }
    public byte InterfaceVersion { get; set; }
    public byte MessageType { get; set; }

    /// <summary>
    /// Tests bit 5 of MessageType: 0x22 gives true and 0x02 gives false.
    /// </summary>
    public bool IsTpMessage => (MessageType & 0b_0010_0000) != 0;
    public byte ReturnCode { get; set; }


    public void AddSignal(ISomeIpSignal signal)
    {
        AddChild(signal);
    }

    public void RemoveSignal(ISomeIpSignal signal)
    {
        RemoveChild(signal);
    }


    public string Comment { get; set; }
    public double CycleTime { get; set; }
    public bool Cyclic { get; set; }

    public string Sender { get; set; }
    public string ReceiverNames { get; set; }

    /// <summary>
    /// Removal from this message happens before the add. If the destination is this same message,
    /// the signal is removed and then added back.
    /// </summary>
    public void MoveSignalToMessage(ISomeIpSignal signal, ISomeIpMessage destinationMessage)
    {
        RemoveSignal(signal);
        destinationMessage.AddSignal(signal);
    }

    /// <summary>
    /// Virtual so derived messages can change the answers. Comment, length and cycle settings are
    /// editable, the message ID is not, and other names throw.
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
