/*
 * Models a signal inside a PDU message, adding a message number and an update-bit position to the
 * base signal.
 */
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;

namespace OpenIpeMotionImportApp.IPEmotionStubs;

[SuppressMessage("ReSharper", "UnassignedGetOnlyAutoProperty")]
[ExcludeFromCodeCoverage]
public class PduSignalStub : SignalStub, IPduSignal
{
    private const string PROPERTY_MESSAGE_ID = "MessageId";
    private const string PROPERTY_TIMEOUT = "Timeout";
    private const string PROPERTY_SAMPLING_RATE = "SamplingRate";

    public uint MessageID { get; set; }
    public int UpdateBitPosition { get; set; }

    /// <summary>
    /// Timeout and sampling rate are editable and the message ID is fixed. All remaining names, bit
    /// count or start bit among them, follow the base class rules.
    /// </summary>
    public override bool IsPropertyEditable(string propertyType)
    {
        switch (propertyType)
        {
            case PROPERTY_TIMEOUT:
                return true;

            case PROPERTY_MESSAGE_ID:
                return false;

            case PROPERTY_SAMPLING_RATE:
                return true;

            default:
                return base.IsPropertyEditable(propertyType);
        }
    }
}
