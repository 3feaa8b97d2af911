/*
 * A selectable channel entry under the bus special settings that writes one channel element into
 * the datalog configuration. Selected is stored in the "selectChannel" parameter, the same
 * parameter LinkedConnector uses as its link-active flag. DoExport first copies the bus type from
 * the linked connector into "_BusType", then writes the channel element with that bus type and the
 * channel number.
 */
using EcuCommBase;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Acquisition.MalApi.Export;
using System;

namespace EldeLio
{
    public class DatasetChannelAliasProjectParameter : LinkedConnector, IDatasetSpecialParameter
    {
        // alle eigenen Parameter müssen exportierbar sein, sonst wird der gesamte Export nicht ausgeführt
        public bool Selected
        {
            get
            {
                return (Boolean)MalNode.ReadParameterValue("selectChannel", false);
            }
            set
            {
                MalNode.SetParameter("selectChannel", value);
            }
        }

        public string BusType
        {
            get
            {
                return MalNode.ReadParameterValue("_BusType", string.Empty).ToString();
            }
        }

        public void ExportParameters(DatalogConfigurationWriter iw)
        {
            DoExport(iw);
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (LinkTargetNode != null)
            {
                MalNode.SetParameter("_BusType", ((IBusType)LinkTargetNode.Extension).BusType);
            }

            if (!CanExport()) { return string.Empty; }

            iw.WriteOpenTag("channel");
            iw.WriteParameter("bustype", MalNode.ReadParameterValue("_BusType", "can").ToString(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("chnum", ChannelNumber, DatalogParameterType.Integer);
            iw.WriteCloseTag("channel");

            return string.Empty;
        }
    }
}
