/*
 * Declares the default diagnosis dataset file format, reporting DiagnosisDefault as both its class
 * and its type; all other behaviour comes from DatasetFileFormatBase.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System.Diagnostics.CodeAnalysis;

namespace EldeLio
{
    public class DatasetFileFormatDiagnosticDefault : DatasetFileFormatBase
    {
        [ExcludeFromCodeCoverage] public override FileFormatClass Class { get { return FileFormatClass.DiagnosisDefault; } }
        [ExcludeFromCodeCoverage] public override FileFormatType Type { get { return FileFormatType.DiagnosisDefault; } }
    }
}
