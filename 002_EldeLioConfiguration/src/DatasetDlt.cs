/*
 * A DLT dataset whose child links point at "EthProtocolDlt" nodes found from the system root.
 * Export writes a "dlt" block that takes file settings from the parent DatasetFileFormatDlt and
 * lists the exportable child stations by name.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EldeLio
{
    public class DatasetDlt : DatasetStationLinkContainer, IDltStationLinkContainer, ICustomLinkContainer
    {
        public string GetLinkTypeName(IMalNode linkTargetNode)
        {
            return "DatasetDltStation";
        }

        public List<IMalNode> GetLinkTargetNodes()
        {
            return ((IMalNode)MalNode.MalSystem).GetChildListOfType("EthProtocolDlt", true);
        }

        /// <summary>
        /// A pasted node that has no link target GUID gets a detached link initialised on itself.
        /// The method returns null in every case.
        /// </summary>
        public IMalNode PasteNotification(IMalNode sourceMalNode)
        {
            if (string.IsNullOrEmpty(LinkTargetGuid))
            {
                ISingleCustomLink linkTargetExtension = (ISingleCustomLink)MalNode.Extension;

                CustomLinkSingle.TargetLinkInitDetached(MalNode, MalNode, linkTargetExtension);
            }

            return null;
        }

        public override bool CanExport()
        {
            // An inactive parent format node blocks export of this dataset.
            if (!MalNode.ParentMalNode.Active)
                return false;

            return base.CanExport();
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (CanExport() == false)
                return string.Empty;

            DatasetFileFormatDlt dlt = MalNode.ParentExtension as DatasetFileFormatDlt;

            // Without a DatasetFileFormatDlt parent nothing is written and an empty string is
            // returned.
            if (dlt == null)
                return string.Empty;

            MalNode.SetCurrentOperation(Configuration.Properties.Resources.CurrentOperationExportingJ1939);

            iw.WriteOpenTag("dlt");
            iw.WriteParameter("name", ExportName, DatalogParameterType.String);
            iw.WriteParameter("alias", ExportAlias, DatalogParameterType.String);
            // The source is always written as an empty string.
            iw.WriteParameter("source", string.Empty, DatalogParameterType.String);
            DoExportTriggerConfig(iw);

            iw.WriteParameter("datafilecreation", dlt.DatafileCreation.ToString(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("datafilecreationonlimit", dlt.DatafileCreationLimit, DatalogParameterType.Bool);
            iw.WriteParameter("datafilesize", dlt.DataFileSize, DatalogParameterType.MegabyteToByte);

            // Each child whose logger object can export adds one "station" entry, so a dataset
            // with no exportable children writes none.
            foreach (IMalNode station in MalNode.ChildMalNodeList.Where(x => ((LoggerObject)x.Extension).CanExport()))
            {
                iw.WriteParameter("station", station.Name, DatalogParameterType.String);
            }

            // discardifempty is read from the parent format node, not from this dataset.
            iw.WriteParameter("discardifempty", MalNode.ParentMalNode, DatalogParameterType.Bool);

            dlt.DoExportFileTrigger(iw);

            iw.WriteCloseTag("dlt");

            return string.Empty;
        }
    }
}
