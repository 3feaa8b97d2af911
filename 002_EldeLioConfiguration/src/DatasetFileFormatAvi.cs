using EldeLio.Configuration.HelperClasses;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Base;
using System.Diagnostics.CodeAnalysis;

namespace EldeLio
{
    /// <summary>
    /// Represents a data format for storing video data in AVI format.
    /// </summary>
    public class DatasetFileFormatAvi : DatasetFileFormatBase, ITriggerConfiguration
    {
        /// <summary>
        /// Class for this extension, this must be overridden in derived classes.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public override FileFormatClass Class
        {
            // Fixed per class, so every AVI dataset is classified as video regardless of instance
            // state.
            get { return FileFormatClass.Video; }
        }

        /// <summary>
        /// Type of this extension, this must be overridden in derived classes.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public override FileFormatType Type
        {
            // Fixed per class, so every AVI dataset reports VideoAvi.
            get { return FileFormatType.VideoAvi; }
        }

    }
}
