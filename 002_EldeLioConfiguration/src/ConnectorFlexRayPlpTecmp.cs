/*
 * Writes one FlexRay channel into the datalog configuration as a flexraych element, once CanExport
 * confirms that the channel is active and its parent LoggerObject can export. The element holds
 * the number, alias, wake-on-FlexRay mode and timeout, then the passive bus-spec id when
 * activated, with the bus check settings last.
 */
using System;

using CALVETIX;
using CALVETIX.Shared.Model;
using CALVETIX.Visual.Dialogs;
using CALVETIX.Shared.Base;
using CALVETIX.Shared.Base.ErrorHandling;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class ConnectorFlexRayPlpTecmp : ConnectorFlexRay, ILicensedFeature
    {
        public bool PassiveBusSpecIdActivated
        {
            get
            {
                return (bool)MalNode.ReadParameterValue("passiveBusSpecIdActivated", false);
            }
        }
        public uint PassiveBusSpecId
        {
            get
            {
                return (uint)MalNode.ReadParameterValue("passive_tecmp_plp_busspecid", 0);
            }
        }

        #region ILicensedFeature implementation
        public string LicenceIdentifier
        {
            get
            {
                return PlpTecmpDevice.LicencesForChannel(MalNode);
            }
        }
        #endregion

        public override bool CanExport()
        {
            if (this.IsInactive())
            {
                return false;
            }

            if (!((LoggerObject)this.MalNode.ParentMalNode.Extension).CanExport())
            {
                return false;
            }

            return base.CanExport();
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!this.CanExport())
            {
                return string.Empty;
            }

            MalNode.SetCurrentOperation(Configuration.Properties.Resources.CurrentOperationExportingFlexRay);

            iw.WriteOpenTag("flexraych");

            iw.WriteParameter("num", MalNode, DatalogParameterType.Integer);

            iw.WriteParameter("alias", this.MalNode.Name, DatalogParameterType.String);

            // The wofr value is unboxed as a byte, cast to WakeOnFlexRayTypes and written by enum
            // member name without quotes; a byte with no matching member is written as its number,
            // as Enum.ToString does.
            iw.WriteParameter(
                "wofr",
                ((WakeOnFlexRayTypes)(byte)MalNode.GetParameter("wofr")).ToString(),
                DatalogParameterType.StringWithoutInvComma);

            iw.WriteParameter("timeout", MalNode, DatalogParameterType.Milliseconds);

            // The passive id is written only when the activation flag is set; both values are read
            // from the MalNode at export time.
            if (PassiveBusSpecIdActivated)
            {
                iw.WriteParameter("passive_tecmp_plp_busspecid", PassiveBusSpecId, DatalogParameterType.Uint);
            }

            this.DoExportBusCheckSettings(iw);

            iw.WriteCloseTag("flexraych");

            return string.Empty;
        }
    }
}
