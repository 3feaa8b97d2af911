using EldeLio.Configuration.HelperClasses;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    /// <summary>
    /// Description file (CAN database, LDF, FIBEX, AUTOSAR, XETK script) of a connector, below its "ExternalFiles" node;
    /// the datalog container carries it along.
    /// </summary>
    public class ExternalFile : LoggerObject
    {
        public string FileLocation
        {
            get { return MalNode.ReadParameterValue("fileLocation", string.Empty).ToString(); }
            set { MalNode.SetParameter("fileLocation", value); }
        }

        /// <summary>The file was replaced by a newer one since the project was opened from a container.</summary>
        public bool FileUpdated
        {
            get { return (bool)MalNode.ReadParameterValue("fileUpdated", false); }
            set { MalNode.SetParameter("fileUpdated", value); }
        }

        public CcmcWriter.FileType FileType
        {
            get
            {
                // The mapping uses the node type name. Any other type name gives Unkown.
                switch (MalNode.TypeName)
                {
                    case "ExternalFileCANdb": return CcmcWriter.FileType.CANDB;
                    case "ExternalFileLDF": return CcmcWriter.FileType.LDF;
                    case "ExternalFileFIBEX": return CcmcWriter.FileType.FIBEX;
                    case "ExternalFileAUTOSAR": return CcmcWriter.FileType.AutoSAR;
                    case "ExternalFileXETK": return CcmcWriter.FileType.XETK;
                    default: return CcmcWriter.FileType.Unkown;
                }
            }
        }

        /// <summary>Kind of the connector the file describes.</summary>
        public CcmcWriter.InterfaceType InterfaceType
        {
            get
            {
                // ConnectorCanVirtual is tested before ConnectorCan, so a virtual connector that
                // is also a ConnectorCan reports VirtualCAN. With no connector ancestor the result
                // is Unkown.
                var connector = GetAncestorWithExtensionType(typeof(Connector))?.Extension;
                if (connector is ConnectorCanVirtual) return CcmcWriter.InterfaceType.VirtualCAN;
                if (connector is ConnectorCan) return CcmcWriter.InterfaceType.CAN;
                if (connector is ConnectorLin) return CcmcWriter.InterfaceType.LIN;
                if (connector is ConnectorFlexRay) return CcmcWriter.InterfaceType.FlexRay;
                if (connector is ConnectorEth) return CcmcWriter.InterfaceType.Ethernet;
                return CcmcWriter.InterfaceType.Unkown;
            }
        }

        /// <summary>
        /// Without a connector ancestor the interface number is 0.
        /// </summary>
        public ushort InterfaceNumber => ((Connector)GetAncestorWithExtensionType(typeof(Connector))?.Extension)?.ChannelNumber ?? 0;
    }
}
