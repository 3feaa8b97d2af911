/*
 * Holds one size definition for a variable-length DLT signal. It is either created blank or copied
 * value by value from another definition, and its properties stay freely settable afterwards.
 */
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.Types;

namespace OpenIpeMotionImportApp.IPEmotionStubs;

[SuppressMessage("ReSharper", "UnassignedGetOnlyAutoProperty")]
[ExcludeFromCodeCoverage]
public class DltSignalSizeDefinitionStub : IDltSignalSizeDefinition
{
    public DltSignalSizeDefinitionStub()
    {
    }

    /// <summary>
    /// The string-related values are read through IVariableSizedSignalDefinition, so a source that
    /// does not also implement that interface makes the cast throw InvalidCastException. A null
    /// source throws NullReferenceException on the first read.
    /// </summary>
    public DltSignalSizeDefinitionStub(IDltSignalSizeDefinition source)
    {
        PrefixedLengthBits = ((IVariableSizedSignalDefinition)source).PrefixedLengthBits;
        StringTermination = ((IVariableSizedSignalDefinition)source).StringTermination;
        StringEncoding = ((IVariableSizedSignalDefinition)source).StringEncoding;
        StringLengthInfo = ((IVariableSizedSignalDefinition)source).StringLengthInfo;
        StringMinLength = ((IVariableSizedSignalDefinition)source).StringMinLength;
        StringMaxLength = ((IVariableSizedSignalDefinition)source).StringMaxLength;
        BitCount = source.BitCount;
    }

    public int PrefixedLengthBits { get; set; }
    public StringTerminationType StringTermination { get; set; }
    public StringEncodingType StringEncoding { get; set; }
    public StringLengthInfoType StringLengthInfo { get; set; }
    public uint StringMinLength { get; set; }
    public uint StringMaxLength { get; set; }
    public int BitCount { get; set; }
}
