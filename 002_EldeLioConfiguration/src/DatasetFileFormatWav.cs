namespace EldeLio
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Class for AudioWav File Format handling.
    /// </summary>
    public class DatasetFileFormatWav : DatasetFileFormatBase
    {
        /// <summary>
        /// Type of file format.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public override FileFormatClass Class
        {
            get
            {
                // The class is the general Audio group, while Type names the concrete AudioWav
                // container. Code that needs the exact format must switch on Type.
                return FileFormatClass.Audio;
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
                return FileFormatType.AudioWav;
            }
        }
    }
}
