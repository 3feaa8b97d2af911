/*
 * Maps a classification node's type name onto the keys written to the datalog configuration, and
 * writes a "classing" block for the node. Type and Method each translate MalNode.TypeName into a
 * short key. DoExport writes those keys, the parent file format, the sample rate, the persistence
 * and the trigger settings, then hands each selected child channel to
 * ClassificationChannel.DoExport. IsChannelAddable limits how many child channels a node may hold,
 * based on the classification kind and the parent file format.
 * DoSubConfigExportClassificationExtensions writes reduced blocks, holding only a name and
 * channels, for a dataset's classifications that are not themselves in the exported node list.
 */
namespace EldeLio
{
    using CALVETIX.IPEmotion.Acquisition.MalApi;
    using CALVETIX.IPEmotion.Acquisition.MalApiEx;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Class for Classification handling.
    /// </summary>
    public class Classification : DatasetLantavioBase, ILicensedFeature
    {
        /// <summary>
        /// LicenceIdentifier for Classification (Protocols).
        /// </summary>
        public string LicenceIdentifier
        {
            // Same edition key as the one returned by DatasetGpxGroup.
            get { return "EDITION_LE"; }
        }

        /// <summary>
        /// Returns Type for this classification.
        /// </summary>
        public string Type
        {
            get
            {
                // Several type names share one key: ClassificationRainflow4Point and
                // ClassificationRainflowHcm both give "rainflow", and Method tells them apart. An
                // unknown type name gives an empty string, which DoExport still writes as the type
                // parameter.
                switch (MalNode.TypeName)
                {
                    case "ClassificationCountTimeInClass":
                        return "conttimeinclass";
                    case "ClassificationEventCounting":
                        return "levelcrossing";
                    case "ClassificationLevelCrossing":
                        return "levelcrossing";
                    case "ClassificationMinMax":
                        return "peakvalue";
                    case "ClassificationPeak":
                        return "peakvalue";
                    case "ClassificationRainflow4Point":
                        return "rainflow";
                    case "ClassificationRainflowHcm":
                        return "rainflow";
                    case "ClassificationRange":
                        return "range";
                    case "ClassificationRangeMean":
                        return "range";
                    case "ClassificationRangePair":
                        return "range";
                    case "ClassificationSampleCount":
                        return "timeatlevel";
                    case "ClassificationTimeAtLevel":
                        return "timeatlevel";
                    case "ClassificationTransition":
                        return "transition";
                    case "ClassificationZeroCrossing":
                        return "peakvalue";
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Returns Method for this classification.
        /// </summary>
        public string Method
        {
            get
            {
                // Read together with Type, this identifies the node kind. For example,
                // ClassificationEventCounting gives levelcrossing/bidir while
                // ClassificationLevelCrossing gives levelcrossing/unidir.
                // ClassificationCountTimeInClass has no method and yields an empty string, the
                // same as an unknown name.
                switch (MalNode.TypeName)
                {
                    case "ClassificationCountTimeInClass":
                        return string.Empty;
                    case "ClassificationEventCounting":
                        return "bidir";
                    case "ClassificationLevelCrossing":
                        return "unidir";
                    case "ClassificationMinMax":
                        return "minmax";
                    case "ClassificationPeak":
                        return "peak";
                    case "ClassificationRainflow4Point":
                        return "4point";
                    case "ClassificationRainflowHcm":
                        return "hcm";
                    case "ClassificationRange":
                        return "range";
                    case "ClassificationRangeMean":
                        return "range_mean";
                    case "ClassificationRangePair":
                        return "rangepair";
                    case "ClassificationSampleCount":
                        return "spotsample";
                    case "ClassificationTimeAtLevel":
                        return "timeatlevel";
                    case "ClassificationTransition":
                        return "default";
                    case "ClassificationZeroCrossing":
                        return "zerocrossing";
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Returns a string that matches the classroom type in the File Format Tree.
        /// </summary>
        public string TypeString
        {
            get
            {
                // Display names only; nothing in this file's export uses them.
                switch (MalNode.TypeName)
                {
                    case "ClassificationCountTimeInClass":
                        return "Count Time In Class";
                    case "ClassificationEventCounting":
                        return "Event Counting";
                    case "ClassificationLevelCrossing":
                        return "Level Crossing";
                    case "ClassificationMinMax":
                        return "Min Max";
                    case "ClassificationPeak":
                        return "Peak";
                    case "ClassificationRainflow4Point":
                        return "Rain Flow 4Point";
                    case "ClassificationRainflowHcm":
                        return "Rain Flow HCM";
                    case "ClassificationRange":
                        return "Range";
                    case "ClassificationRangeMean":
                        return "Range Mean";
                    case "ClassificationRangePair":
                        return "Range Pair";
                    case "ClassificationSampleCount":
                        return "Sample Count";
                    case "ClassificationTimeAtLevel":
                        return "Time At Level";
                    case "ClassificationTransition":
                        return "Transition";
                    case "ClassificationZeroCrossing":
                        return "Zero Crossing";
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Returns true, if specified type is addable.
        /// </summary>
        /// <param name="typeName">Check allowance for this type.</param>
        /// <returns>True, if node of given type is addable; otherwise, false.</returns>
        public bool IsChannelAddable(string typeName)
        {
            // The limit of one channel applies to every kind not listed below, and also to the
            // listed kinds under any other file format.
            int allowed = 1;

            switch (MalNode.TypeName)
            {
                case "ClassificationEventCounting":
                case "ClassificationLevelCrossing":
                case "ClassificationSampleCount":
                case "ClassificationTimeAtLevel":
                    // The parent node's extension must be a DatasetFileFormatBase, or this cast
                    // throws InvalidCastException.
                    DatasetFileFormatBase.FileFormatType type = ((DatasetFileFormatBase)MalNode.ParentMalNode.Extension).Type;

                    if (type == DatasetFileFormatBase.FileFormatType.LantavioBinary)
                    {
                        // Binary output allows up to five channels per classification of these
                        // kinds.
                        allowed = 5;
                    }
                    else if (type == DatasetFileFormatBase.FileFormatType.LantavioAscii)
                    {
                        // ASCII output allows up to two.
                        allowed = 2;
                    }

                    break;
                default:
                    break;
            }

            // Compares the channels already present with the limit, so true means one more may be
            // added. A level crossing under LantavioAscii with one child gives 1 < 2, which is
            // true; with two children it is false.
            return MalNode.ChildMalNodeList.Count < allowed;
        }

        /// <summary>
        /// Determines whether this classification can be exported.
        /// The classification is exported if either a child or a linked channel exports and is located in the file format specified in the sub configuration.
        /// In addition, it is checked whether the associated file format can be exported.
        /// </summary>
        /// <returns>True, if this classification can be exported; otherwise, false.</returns>
        public override bool CanExport()
        {
            // A classification under a non-exportable file format is never exported, whatever its
            // channels are.
            if (!((DatasetFileFormatBase)MalNode.ParentExtension).CanExport())
            {
                return false;
            }

            return base.CanExport();
        }

        /// <summary>
        /// Method that triggers the export of the classification.
        /// </summary>
        /// <param name="iw">Common configuration file writer.</param>
        /// <param name="nodes">List of nodes which shall be exported.</param>
        /// <returns>Empty string if no exception is triggered.</returns>
        public string DoExport(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            // When the node cannot be exported, nothing is written, not even the open tag, and the
            // same empty string as on success is returned.
            if (!CanExport())
            {
                return string.Empty;
            }

            MalNode.SetCurrentOperation(EldeLio.Configuration.Properties.Resources.CurrentOperationExportingClassification);
            iw.WriteOpenTag("classing");

            // ExportAlias is empty when the alias equals the method node's name.
            iw.WriteParameter("name", ExportName, DatalogParameterType.String);
            iw.WriteParameter("alias", ExportAlias, DatalogParameterType.String);
            iw.WriteParameter("type", Type, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("method", Method, DatalogParameterType.StringWithoutInvComma);

            // Nonstandard export function for file format since "reference" does not match.
            string fileFormat = string.Empty;

            // Formats other than the two Lantavio types leave fileFormat empty, so the parameter
            // is still written, with an empty value.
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
            // The parent's persistence value is cast to byte and then to PersistenceTypes, whose
            // members dataset, config, ever and none stand for 0 to 3; a stored 2 writes "ever". A
            // value outside 0 to 3 has no member name, so ToString writes the number itself.
            iw.WriteParameter("persistence", ((PersistenceTypes)(byte)MalNode.ParentMalNode.GetParameter("persistence")).ToString(), DatalogParameterType.StringWithoutInvComma);

            // Trigger parameters come before the kind-specific ones, so the order of the block is
            // fixed.
            DoExportTriggerConfig(iw);

            // These conditions test the derived Type, so every kind mapped to these keys gets the
            // parameter; ClassificationSampleCount, for example, maps to timeatlevel and gets
            // openborderclasses.
            if (Type == "timeatlevel" || Type == "levelcrossing" || Type == "transition")
            {
                iw.WriteParameter("openborderclasses", MalNode, DatalogParameterType.Bool);
            }

            // Of the mapped type names, only ClassificationEventCounting produces "bidir".
            if (Method == "bidir")
            {
                iw.WriteParameter("count_unconditional", MalNode, DatalogParameterType.Bool);
            }

            // Of the mapped type names, only ClassificationCountTimeInClass produces this type.
            if (Type == "conttimeinclass")
            {
                iw.WriteParameter("timeaxis_begin", MalNode, DatalogParameterType.Milliseconds);
                iw.WriteParameter("timeaxis_end", MalNode, DatalogParameterType.Milliseconds);
                iw.WriteParameter("timeaxis_numclasses", MalNode, DatalogParameterType.Integer);
            }

            // Only children that are also in nodes are written, in ChildMalNodeList order. If none
            // are selected, the block closes with no channels.
            foreach (IMalNode channelNode in MalNode.ChildMalNodeList.Where(nodes.Contains))
            {
                ((ClassificationChannel)channelNode.Extension).DoExport(iw);
            }

            iw.WriteCloseTag("classing");
            return string.Empty;
        }

        /// <summary>
        /// This method is triggered when a subconfiguration (e.g. Teststand(TS6) (LC34)) that is linked via a dataset with several methods (e.g. screening) is exported.
        /// </summary>
        /// <param name="iw">Common configuration file writer.</param>
        /// <param name="datasetNode">Dataset node.</param>
        /// <param name="nodes">List of nodes which will be exported as sub config.</param>
        public static void DoSubConfigExportClassificationExtensions(DatalogConfigurationWriter iw, IMalNode datasetNode, List<IMalNode> nodes)
        {
            // A null dataset, or a null or empty node list, returns without writing anything.
            if (datasetNode == null || nodes == null || nodes.Count == 0)
            {
                return;
            }

            // Only method nodes whose extension is a Classification are considered; other method
            // kinds of the dataset are ignored here.
            List<IMalNode> extensions = Datasets.GetAllIMethodNodesOfDataset(datasetNode).Where(x => x.Extension is Classification).ToList();
            if (extensions.Count == 0)
            {
                return;
            }

            foreach (IMalNode node in extensions)
            {
                // Classifications that are themselves in the list are skipped; this method writes
                // only those reached through their channels.
                if (nodes.Contains(node))
                {
                    continue;
                }

                Classification ext = node.Extension as Classification;
                // CanExport includes the parent file format check, so a classification under a
                // non-exportable format is skipped even when its channels are selected.
                if (ext == null || !ext.CanExport())
                {
                    continue;
                }

                // Skip the method when none of its channels is exported
                List<IMalNode> channelNodes = node.ChildMalNodeList.Where(nodes.Contains).ToList();
                // A classification with no selected channels produces no block at all, unlike
                // DoExport, which can write an empty one.
                if (channelNodes.Count == 0)
                {
                    continue;
                }

                // Export the method
                iw.WriteOpenTag("classing");
                // The block carries only SubConfigExportName and the channels, with no type,
                // method, file format or trigger parameters. That name is the alias, with
                // placeholders replaced, when the system references via alias and the alias is
                // set; otherwise it is ExportName.
                iw.WriteParameter("name", ext.SubConfigExportName, DatalogParameterType.String);

                foreach (IMalNode channelNode in channelNodes)
                {
                    ((ClassificationChannel)channelNode.Extension).DoExport(iw);
                }

                // Each classification gets its own closed block, so several may follow one another
                // in the writer.
                iw.WriteCloseTag("classing");
            }
        }
    }
}
