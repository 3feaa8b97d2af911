using System;
using System.Windows.Forms;
using CALVETIX.IPEmotion.Acquisition.MalApi;
namespace EldeLio
{
    /// <summary>
    /// DisplayOpenAbkChannel class
    /// </summary>
    public class DisplayOpenAbkChannel : DisplayChannelBase
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the DisplayOpenAbkChannel class.
        /// </summary>
        public DisplayOpenAbkChannel()
        {
        }
        #endregion

        #region methods

        /// <summary>
        /// Exports the OpenAbkChannel
        /// </summary>
        /// <param name="iw">the IW</param>
        /// <returns>String with export info</returns>
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!this.CanExport())
            {
                return string.Empty;
            }

            iw.WriteOpenTag("signal");
            base.DoExport(iw);
            // The tag is split on commas, semicolons and spaces, and empty pieces are dropped; for
            // example "a, b;;c" becomes a, b and c. An empty tag writes no tag parameter.
            string[] tags = this.MalNode.GetParameter("tag").ToString().Split(new char[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string tag in tags)
            {
                // Each tag becomes its own repeated tag parameter, in input order, not a single
                // joined value.
                iw.WriteParameter("tag", tag, DatalogParameterType.StringWithoutInvComma);
            }

            iw.WriteCloseTag("signal");
            return string.Empty;
        }
        #endregion
    }
}
