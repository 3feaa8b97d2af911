using System.Windows.Forms;
using CALVETIX.IPEmotion.Acquisition.MalApi;
namespace EldeLio
{
    /// <summary>
    /// DisplayLantavioChannel class
    /// </summary>
    public class DisplayLantavioChannel : DisplayChannelBase
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the DisplayLantavioChannel class.
        /// </summary>
        public DisplayLantavioChannel()
        {
        }
        #endregion

        #region methods

        /// <summary>
        /// Exports the LantavioChannel
        /// </summary>
        /// <param name="iw">the IW</param>
        /// <returns>String with export info</returns>
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            // A channel that cannot be exported writes nothing, not even an empty signal element.
            if (!this.CanExport())
            {
                return string.Empty;
            }

            iw.WriteOpenTag("signal");
            // The base output is written between the open and close tags, so it ends up inside the
            // signal element.
            base.DoExport(iw);
            iw.WriteCloseTag("signal");
            return string.Empty;
        }
        #endregion
    }
}
