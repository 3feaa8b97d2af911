/*
 * Represents a DLT signal whose string layout fields and PduId are plain values, and whose
 * editability extends the base signal's rules.
 */
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.Types;

namespace OpenIpeMotionImportApp.IPEmotionStubs;

[SuppressMessage("ReSharper", "UnassignedGetOnlyAutoProperty")]
[ExcludeFromCodeCoverage]
public class DltSignalStub : SignalStub, IDltSignal
{
    public int PrefixedLengthBits { get; set; }
    public StringTerminationType StringTermination { get; set; }
    public StringEncodingType StringEncoding { get; set; }
    public StringLengthInfoType StringLengthInfo { get; set; }
    public uint StringMinLength { get; set; }
    public uint StringMaxLength { get; set; }
    public string PduId { get; set; }

    /// <summary>
    /// Bit count and start bit, named by the inherited constants, are always editable here. Every
    /// other name is answered by the base class, which decides what happens to unknown names.
    /// </summary>
    public override bool IsPropertyEditable(string propertyType)
    {
        switch (propertyType)
        {
            case PROPERTY_BIT_COUNT:
            case PROPERTY_START_BIT:
                return true;

            default:
                return base.IsPropertyEditable(propertyType);
        }
    }
}
