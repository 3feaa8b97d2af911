/*
 * Configures a CAN-FD channel that sits under a PLP/TECMP device and writes it as a "canch"
 * element into the datalog configuration. CanExport requires the channel to be active and its
 * parent logger object to be exportable before the base checks run. DoExport then writes the
 * channel settings in a fixed order and adds the passive bus spec id only when its switch is set.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System;

namespace EldeLio
{
    public class ConnectorCanFdPlpTecmp : ConnectorCanFd, ILicensedFeature
    {
    #region Public Custom Parameters and Properties

        public bool PassiveBusSpecIdActivated => (bool)MalNode.ReadParameterValue("passiveBusSpecIdActivated", false);

        public uint PassiveBusSpecId => (uint)MalNode.ReadParameterValue("passive_tecmp_plp_busspecid", 0u);

        /// <summary>
        /// Comma-separated licence names built from the parent device's PLP and TECMP flags, e.g.
        /// both active gives "BI_PLP,BI_TECMP"; empty when the parent is not a PlpTecmpDevice.
        /// </summary>
        public string LicenceIdentifier => PlpTecmpDevice.LicencesForChannel(MalNode);

    #endregion Public Custom Parameters and Properties

    #region CheckConfiguration

    #endregion CheckConfiguration

    #region Export-Functions

        public override bool CanExport()
        {
            // own conditions
            if (IsInactive())
            {
                return false;
            }

            // The parent node's extension is cast directly to LoggerObject, so this channel is
            // exportable only if its parent device is.
            if (!((LoggerObject)MalNode.ParentMalNode.Extension).CanExport())
            {
                return false;
            }

            return base.CanExport();
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
            {
                return string.Empty;
            }
            MalNode.SetCurrentOperation(Configuration.Properties.Resources.CurrentOperationExportingCanFd);

            iw.WriteOpenTag("canch");

            // num
            iw.WriteParameter("num", MalNode, DatalogParameterType.Ushort);

            // alias
            iw.WriteParameter("alias", MalNode.Name, DatalogParameterType.String);

            // canfd
            iw.WriteParameter("canfd", ((IMalConnectorCanFd)MalNode).UseFd, DatalogParameterType.Bool);

            // WakeOnCan
            DoExportWakeOnCan(iw);

            // silent
            iw.WriteParameter("silent", ((IMalConnectorCan)MalNode).UseAcknowledge ? ConnectorCan.SilentTypes.off.ToString() : ConnectorCan.SilentTypes.silent.ToString(), DatalogParameterType.StringWithoutInvComma);

            // timeout
            iw.WriteParameter("timeout", MalNode, DatalogParameterType.Milliseconds);

            // plp tecmp
            if (PassiveBusSpecIdActivated)
            {
                // Written only when the passive bus spec id has been activated; otherwise the
                // parameter is left out of the element entirely.
                iw.WriteParameter("passive_tecmp_plp_busspecid", PassiveBusSpecId, DatalogParameterType.Uint);
            }

            // BusCheckSettings
            DoExportBusCheckSettings(iw);

            iw.WriteCloseTag("canch");

            // The XML is emitted through the writer, and the returned string is always empty.
            return string.Empty;
        }
        #endregion Export-Functions
    }
}
