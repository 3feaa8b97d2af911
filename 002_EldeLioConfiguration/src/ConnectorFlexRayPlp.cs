/*
 * Exports a FlexRay connector that needs the BI_PLP licence and leaves most FlexRay settings to
 * its parent node.
 */
using EldeLio.Configuration;
using EldeLio.Configuration.HelperClasses;
using EldeLio.Configuration.Properties;

namespace EldeLio
{
    public class ConnectorFlexRayPlp : ConnectorFlexRay, ILicensedFeature
    {

        #region ILicensedFeature Members

        public string LicenceIdentifier
        {
            get
            {
                return "BI_PLP";
            }
        }

        #endregion

        /// <summary>
        /// Refuses export when this node is inactive or when its parent's LoggerObject extension
        /// refuses. Only after both pass are the base rules checked.
        /// </summary>
        public override bool CanExport()
        {
            if (IsInactive())
                return false;

            if (!((LoggerObject)MalNode.ParentMalNode.Extension).CanExport())
                return false;

            return base.CanExport();
        }

        /// <summary>
        /// Writes a reduced flexraych block with number, alias, wofr, timeout and bus-check
        /// settings. It leaves out the channel, baud rate and protocol values that the base class
        /// writes.
        /// </summary>
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
                return string.Empty;

            MalNode.SetCurrentOperation(Resources.CurrentOperationExportingFlexRay);

            iw.WriteOpenTag("flexraych");
            iw.WriteParameter("num", MalNode, DatalogParameterType.Integer);
            iw.WriteParameter("alias", MalNode.Name, DatalogParameterType.String);

            var wofr = (WakeOnFlexRayTypes)(byte)MalNode.GetParameter("wofr");
            iw.WriteParameter("wofr", wofr.ToString(), DatalogParameterType.StringWithoutInvComma);
            
            // here all parameters removed, that are configured in FlexRayDispatcher.
            // these parameters will be exported using the owner node
            iw.WriteParameter("timeout", MalNode, DatalogParameterType.Milliseconds);

            DoExportBusCheckSettings(iw);

            iw.WriteCloseTag("flexraych");
            return string.Empty;
        }
    }
}
