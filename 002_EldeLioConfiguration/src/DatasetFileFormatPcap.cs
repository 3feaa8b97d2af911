namespace EldeLio
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Class for Pcap File Format handling.
    /// </summary>
    public class DatasetFileFormatPcap : DatasetFileFormatBase, ITriggerConfiguration
    {
        /// <summary>
        /// Type of file format.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public override FileFormatClass Class
        {
            get
            {
                // Of the file format classes shown, this is the only one that also implements
                // ITriggerConfiguration, besides the base class members.
                return FileFormatClass.Pcap;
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
                return FileFormatType.Pcap;
            }
        }
    }
}
