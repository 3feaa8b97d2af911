/*
 * Declares the binary TCP dataset file format by returning the Binary class and the BinaryTcp
 * type; all other behaviour comes from DatasetFileFormatBase.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System.Diagnostics.CodeAnalysis;

namespace EldeLio
{
    public class DatasetFileFormatBinaryTcp : DatasetFileFormatBase
    {
        [ExcludeFromCodeCoverage] public override FileFormatClass Class { get { return FileFormatClass.Binary; } }
        [ExcludeFromCodeCoverage] public override FileFormatType Type { get { return FileFormatType.BinaryTcp; } }
    }
}
