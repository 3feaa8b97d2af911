/*
 * Declares the J1939 DM1 log file format: both Class and Type report J1939Dm1Log, and the rest is
 * inherited from DatasetFileFormatBase.
 */
using System.Diagnostics.CodeAnalysis;

namespace EldeLio
{
    public class DatasetFileFormatJ1939Dm1Log : DatasetFileFormatBase
    {
        [ExcludeFromCodeCoverage]
        public override FileFormatClass Class => FileFormatClass.J1939Dm1Log;

        [ExcludeFromCodeCoverage]
        public override FileFormatType Type => FileFormatType.J1939Dm1Log;
    }
}
