/*
 * Declares the DLT file format: both Class and Type report Dlt, and everything else comes from
 * DatasetFileFormatBase.
 */
using System.Diagnostics.CodeAnalysis;

namespace EldeLio
{
    public class DatasetFileFormatDlt : DatasetFileFormatBase
    {
        [ExcludeFromCodeCoverage]
        public override FileFormatClass Class => FileFormatClass.Dlt;

        [ExcludeFromCodeCoverage]
        public override FileFormatType Type => FileFormatType.Dlt;
    }
}
