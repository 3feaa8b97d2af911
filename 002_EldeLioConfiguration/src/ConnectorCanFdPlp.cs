/*
 * A CAN FD connector variant bound to licence identifier "BI_PLP", whose export writes a reduced
 * "canch" block.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class ConnectorCanFdPlp : ConnectorCanFd, ILicensedFeature
    {
        public string LicenceIdentifier => "BI_PLP";

        /// <summary>
        /// Export needs three things in order: the node is active, the parent logger object can
        /// export, and the base checks pass.
        /// </summary>
        public override bool CanExport()
        {
            if (IsInactive())
                return false;
            if (!((LoggerObject)MalNode.ParentMalNode.Extension).CanExport())
                return false;

            return base.CanExport();
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (CanExport() == false)
                return string.Empty;

            MalNode.SetCurrentOperation(Configuration.Properties.Resources.CurrentOperationExportingCanFd);

            // Unlike ConnectorCanFd, this block has no kbaud, bitrate_fast or sample point
            // parameters, and it raises no rounding notices.
            iw.WriteOpenTag("canch");

            iw.WriteParameter("num", MalNode, DatalogParameterType.Ushort);
            iw.WriteParameter("alias", MalNode.Name, DatalogParameterType.String);
            iw.WriteParameter("canfd", ((IMalConnectorCanFd)MalNode).UseFd, DatalogParameterType.Bool);

            DoExportWakeOnCan(iw);

            iw.WriteParameter("silent", ((IMalConnectorCan)MalNode).UseAcknowledge ? SilentTypes.off.ToString() : SilentTypes.silent.ToString(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("timeout", MalNode, DatalogParameterType.Milliseconds);

            DoExportBusCheckSettings(iw);

            iw.WriteCloseTag("canch");

            return string.Empty;
        }
    }
}
