namespace EldeLio
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Class for LantavioBinary File Format handling.
    /// </summary>
    public class DatasetFileFormatLantavioBinary : DatasetFileFormatBase
    {
        /// <summary>
        /// Type of file format.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public override FileFormatClass Class
        {
            get
            {
                // This shares FileFormatClass.Lantavio with the ASCII format. Only Type tells them
                // apart, and Classification relies on Type for fileformat and channel limits.
                return FileFormatClass.Lantavio;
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
                return FileFormatType.LantavioBinary;
            }
        }
    }
}
