/*
 * Stands in for a DLT log message in the acquisition model. Header values are plain settable
 * properties, and signals are stored as children through the base list's AddChild and RemoveChild.
 * Each message owns one collection of size definitions. IsPropertyEditable answers by fixed
 * property-name strings, so callers must pass exactly one of the constants below.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;

namespace OpenIpeMotionImportApp.IPEmotionStubs;

[SuppressMessage("ReSharper", "UnassignedGetOnlyAutoProperty")]
[ExcludeFromCodeCoverage]
public class DltMessageStub : SignalListStub, IDltMessage
{
    /// <summary>
    /// These names are what IsPropertyEditable matches; the switch compares them exactly and
    /// case-sensitively.
    /// </summary>
    private const string PROPERTY_LENGTH = "Length";
    private const string PROPERTY_MESSAGE_ID = "MessageIdentifier";
    private const string PROPERTY_MESSAGE_INFO = "MessageInfo";
    private const string PROPERTY_MESSAGE_APPLICATION_ID = "ApplicationId";
    private const string PROPERTY_MESSAGE_CONTEXT_ID = "ContextId";
    private const string PROPERTY_MESSAGE_SOURCE_FILE_NAME = "SourceFileName";
    private const string PROPERTY_MESSAGE_LINE_NUMBER = "LineNumber";

    public byte MessageInfo { get; set; }
    public byte NumberOfArguments { get; set; }
    public uint ApplicationId { get; set; }
    public uint ContextId { get; set; }
    public uint MessageId { get; set; }
    public uint Length { get; set; }
    public string SourceFileName { get; set; }
    public ulong LineNumber { get; set; }

    /// <summary>
    /// Created once with the message and never replaced, so every caller of this getter works on
    /// the same collection.
    /// </summary>
    public IDltSignalSizeDefinitions SignalSizeDefinitions { get; } = new DltSignalSizeDefinitionsStub();

    public void AddSignal(IDltSignal signal)
    {
        AddChild(signal);
    }

    public void RemoveSignal(IDltSignal signal)
    {
        RemoveChild(signal);
    }

    public bool IsPropertyEditable(string propertyType)
    {
        switch (propertyType)
        {
            // Length is reported as read-only, while the other known names are editable.
            case PROPERTY_LENGTH:
                return false;

            case PROPERTY_MESSAGE_ID:
            case PROPERTY_MESSAGE_INFO:
            case PROPERTY_MESSAGE_APPLICATION_ID:
            case PROPERTY_MESSAGE_CONTEXT_ID:
            case PROPERTY_MESSAGE_SOURCE_FILE_NAME:
            case PROPERTY_MESSAGE_LINE_NUMBER:
                return true;

            // Any other name, including null, lands here and throws, so a caller probing an
            // unlisted property gets an exception instead of false.
            default:
                throw new NotImplementedException(string.Format("Unsupported Property: {0}", propertyType));
        }
    }
}
