namespace EldeLio
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Class for Gpx File Format handling.
    /// </summary>
    public class DatasetFileFormatGpx : DatasetFileFormatBase
    {
        /// <summary>
        /// Type of file format.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public override FileFormatClass Class
        {
            get
            {
                // GPX uses the same value for both Class and Type, so a switch on either property
                // identifies it.
                return FileFormatClass.Gpx;
            }
        }

        /// <summary>
        /// Type of file format.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public override FileFormatType Type
        {
            get
            {
                return FileFormatType.Gpx;
            }
        }
    }
}
