/*
 * Allows a bus trace to create a sub-configuration only when an ancestor node carries a dataset
 * file-format extension.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class BusTrace : BusTraceBase, IConnectorBusLinkContainer, ICustomLinkContainer, IConnectorEthLinkContainer, ISupportSubConfig
    {
        #region " Properties "

        private bool IsDatafileMethod => (this.GetAncestorWithExtensionType(typeof(DatasetFileFormatBase)) != null);

        public override bool CreateSubConfigSupported => IsDatafileMethod;
    	#endregion " Properties "
    }
}
