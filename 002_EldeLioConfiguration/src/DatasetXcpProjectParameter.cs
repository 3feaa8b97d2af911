/*
 * A selectable XCP station entry. Selected is stored in "selectStation", the same parameter
 * LinkedXcpStation uses as its link-active flag. Export writes one station element carrying the
 * node's name.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Acquisition.MalApi.Export;

namespace EldeLio
{
    public class DatasetXcpProjectParameter : LinkedXcpStation, IDatasetSpecialParameter
    {
        public bool Selected
        {
            get
            {
                return (bool)MalNode.ReadParameterValue("selectStation", false);
            }
            set
            {
                MalNode.SetParameter("selectStation", value);
            }
        }

        public void ExportParameters(DatalogConfigurationWriter iw)
        {
            DoExport(iw);
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if(!CanExport()) { return string.Empty; }

            iw.WriteOpenTag("station");
            // This uses MalNode.Name, which was set from the station at link creation, not the
            // Name field that LinkedXcpStation synchronizes.
            iw.WriteParameter("name", MalNode.Name, DatalogParameterType.String);
            iw.WriteCloseTag("station");

            return string.Empty;
        }
    }
}
