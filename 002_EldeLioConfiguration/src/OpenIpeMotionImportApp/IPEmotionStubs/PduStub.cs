/*
 * Represents an imported PDU whose signals are kept as children of the base list. Header values
 * are plain properties, and IsPropertyEditable decides which of five named properties may be
 * changed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.Types;

namespace OpenIpeMotionImportApp.IPEmotionStubs;

[SuppressMessage("ReSharper", "UnassignedGetOnlyAutoProperty")]
[ExcludeFromCodeCoverage]
public class PduStub : SignalListStub, IImportedPdu
{
    private const string PROPERTY_PDU_HEADER_TYPE = "HeaderType";
    private const string PROPERTY_PDU_ID = "PduId";
    private const string PROPERTY_COMMENT = "Comment";
    private const string PROPERTY_LENGTH = "Length";
    private const string PROPERTY_BYTE_ORDER = "ByteOrder";

    /// <summary>
    /// Internal, so only code in this assembly can create instances.
    /// </summary>
    internal PduStub()
    {
    }

    public uint Length { get; set; }
    public PduHeaderType HeaderType { get; set; }

    public uint PduID { get; set; }

    public ByteOrder ByteOrder { get; set; }
    public string Comment { get; set; }

    public void AddSignal(ISignal signal)
    {
        AddChild(signal);
    }

    public void RemoveSignal(ISignal signal)
    {
        RemoveChild(signal);
    }

    public string PduKey { get; set; }

    /// <summary>
    /// Virtual so a derived PDU can change the answers. ID, comment, length and byte order are
    /// editable, header type is fixed, and any other name throws.
    /// </summary>
    public virtual bool IsPropertyEditable(string propertyType)
    {
        switch (propertyType)
        {
            case PROPERTY_PDU_ID:
            case PROPERTY_COMMENT:
            case PROPERTY_LENGTH:
            case PROPERTY_BYTE_ORDER:

                return true;

            case PROPERTY_PDU_HEADER_TYPE:
                return false;

            default:
                throw new NotImplementedException(string.Format("Unsupported Property: {0}", propertyType));
        }
    }
}
