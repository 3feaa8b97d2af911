using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Base;
using CALVETIX.Shared.Base.ErrorHandling;

namespace EldeLio
{
    /// <summary>
    /// Link of a video out signal to its in signal
    /// </summary>
    public class DatasetVideoStreamSignal : ChannelLink
    {
        /// <summary>
        /// Implements the export to XML file in DataLog format
        /// </summary>
        /// <param name="iw">DataLogWriter</param>
        /// <returns>Empty string. If an error occurs, it is returned</returns>
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
                return string.Empty;

            // The base link output must stay between these tags so it lands inside the signal
            // element.
            iw.WriteOpenTag("signal");
            base.DoExport(iw);
            iw.WriteCloseTag("signal");
            return string.Empty;
        }
    }
}
