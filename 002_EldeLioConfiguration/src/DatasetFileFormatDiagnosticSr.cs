/*
 * Declares a dataset file format whose class and type are both DiagnosisSr; everything else is
 * inherited from DatasetFileFormatBase.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System.Diagnostics.CodeAnalysis;

namespace EldeLio
{
    public class DatasetFileFormatDiagnosticSr : DatasetFileFormatBase
    {
        [ExcludeFromCodeCoverage] public override FileFormatClass Class { get { return FileFormatClass.DiagnosisSr; } }
        [ExcludeFromCodeCoverage] public override FileFormatType Type { get { return FileFormatType.DiagnosisSr; } }
    }
}
