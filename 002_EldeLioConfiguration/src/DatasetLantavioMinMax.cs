/*
 * Writes a min/max dataset as a "minmax" element of the datalog configuration. The instance export
 * first checks that the node can be exported. It then writes the name, alias, file format, sample
 * rate, trigger settings and persistence mode, and passes the child channels that are also in the
 * requested list to the channel class for ordering and writing. The static method handles the
 * dataset's other exportable min/max nodes that are not themselves in the list. For each one, it
 * writes a reduced block carrying only the sub-config name and its channels found in the list.
 */
using CALVETIX.Shared.Base;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Types;
using EldeLio.Configuration.Properties;

namespace EldeLio
{
    public class DatasetLantavioMinMax : DatasetLantavioBase, ILicensedFeature
    {
        public string LicenceIdentifier { get { return "EDITION_LE"; } }

        /// <summary>
        /// Export needs approval from both the parent file format extension and the base dataset;
        /// the file format check runs first and can veto on its own.
        /// </summary>
        public override bool CanExport()
        {
            if (!((DatasetFileFormatBase)MalNode.ParentExtension).CanExport())
            {
                return false;
            }
            return base.CanExport();
        }

        /// <summary>
        /// Export min/max dataset to file
        /// </summary>
        /// <returns></returns>
        public string DoExport(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            if (!CanExport())
            {
                // The empty string is returned both when export is skipped and when it succeeds,
                // so callers cannot tell the two cases apart by the return value.
                return string.Empty;
            }
            MalNode.SetCurrentOperation(Resources.CurrentOperationExportingMinMax);

            iw.WriteOpenTag("minmax");
            iw.WriteParameter("name", ExportName, DatalogParameterType.String);
            iw.WriteParameter("alias", ExportAlias, DatalogParameterType.String);

            var fileFormat = string.Empty;
            // Only the binary and ASCII Lantavio types map to a value; any other type leaves the
            // format empty, but the parameter is still written.
            switch (((DatasetFileFormatBase)MalNode.ParentMalNode.Extension).Type)
            {
                case DatasetFileFormatBase.FileFormatType.LantavioBinary:
                    fileFormat = "lantavio_bin";
                    break;
                case DatasetFileFormatBase.FileFormatType.LantavioAscii:
                    fileFormat = "lantavio_asc";
                    break;
            }

            iw.WriteParameter("fileformat", fileFormat, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("samplerate", MalNode, DatalogParameterType.Double);

            DoExportTriggerConfig(iw);
            //Write persistence mode
            iw.WriteParameter("persistence", ((PersistenceTypes)(byte)MalNode.ParentMalNode.GetParameter("persistence")).ToString(), DatalogParameterType.StringWithoutInvComma);

            // Children keep their own order and are kept only if present in the nodes list; if
            // none match, the minmax tags are still written but hold no signals.
            DatasetLantavioMinMaxChannel.DoExport(iw, MalNode.ChildMalNodeList.Where(nodes.Contains).ToList());
            iw.WriteCloseTag("minmax");
            return string.Empty;
        }

        public static void DoSubConfigExportMinMaxExtensions(DatalogConfigurationWriter iw, IMalNode datasetNode, List<IMalNode> nodes)
        {
            // A missing dataset or an empty node list means there is nothing to merge, so nothing
            // is written.
            if (datasetNode == null || nodes == null || nodes.Count == 0)
                return;
            var minMaxDatasetNodes = Datasets.GetAllIMethodNodesOfDataset(datasetNode).Where(method => (method.Extension is DatasetLantavioMinMax) && ((DatasetLantavioMinMax)method.Extension).CanExport()).ToList();
            if (minMaxDatasetNodes.Count == 0)
                return;
            //Check for other DatasetLantavioMinMaxs that are linked to a DatasetGroup.
            //Those Datasets have to be exported into this context.
            foreach (var node in minMaxDatasetNodes)
            {
                //Do not write two times the same signal into the file.
                if (!nodes.Contains(node) && (node.Extension is DatasetLantavioMinMax minMaxDataset) && minMaxDataset.CanExport())
                {
                    var localSignals = node.ChildMalNodeList.Where(nodes.Contains).ToList();
                    // Skipping nodes with no matching signals avoids writing an empty minmax
                    // block.
                    if (localSignals.Count == 0)
                        continue;
                    iw.WriteOpenTag("minmax");
                    // Unlike the full export, only the sub-config name is written here, with no
                    // alias, file format, sample rate, trigger or persistence.
                    iw.WriteParameter("name", minMaxDataset.SubConfigExportName, DatalogParameterType.String);
                    foreach (var childNode in localSignals)
                    {
                        ((DatasetLantavioMinMaxChannel)childNode.Extension).DoExport(iw);
                    }
                    iw.WriteCloseTag("minmax");
                }
            }
        }
    }
}
