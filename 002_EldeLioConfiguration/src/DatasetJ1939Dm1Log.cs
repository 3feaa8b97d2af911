/*
 * Configures a J1939 DM1 log entry that links to CAN protocol nodes and writes a j1939 block into
 * the datalog configuration. Its child nodes are stations. CheckConfiguration adds a
 * duplicate-station-name check to the base checks. The instance export writes nothing unless the
 * parent node is a DM1 log file format, and it writes one station parameter per exportable child.
 * The static DoExport walks a node's children of this extension type and runs the instance export
 * on each.
 */
using System.Collections.Generic;
using System.Linq;
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class DatasetJ1939Dm1Log :
        DatasetStationLinkContainer,
        IJ1939StationLinkContainer,
        ICustomLinkContainer
    {
        public string GetLinkTypeName(IMalNode linkTargetNode)
        {
            return "DatasetJ1939Dm1LogStation";
        }

        /// <summary>
        /// Link candidates are the CanProtocolJ1939 nodes looked up from the system root node.
        /// </summary>
        public List<IMalNode> GetLinkTargetNodes()
        {
            return ((IMalNode)MalNode.MalSystem).GetChildListOfType("CanProtocolJ1939", true);
        }

        public IMalNode PasteNotification(IMalNode sourceMalNode)
        {
            // A pasted copy without a link target gets its single link set up detached on its own
            // node. Null is returned in every case.
            if (string.IsNullOrEmpty(LinkTargetGuid))
            {
                CustomLinkSingle.TargetLinkInitDetached(MalNode, MalNode, (ISingleCustomLink)MalNode.Extension);
            }
            return null;
        }

        public ConfigurationState CheckStationNames()
        {
            ConfigurationState iCheckState = ConfigurationState.Ok;
            foreach(var ch in MalNode.ChildMalNodeList)
            {
                // The node itself is excluded by reference, so a name counts as doubled only when
                // another child shares it. For children A, B, A, both A entries are passed true
                // and B is passed false.
                bool anyDoubledChildrenArePresent = MalNode.ChildMalNodeList.Any(x => !ReferenceEquals(x, ch) && x.Name == ch.Name);
                // Each child's status result is OR-merged, so one failing child leaves its state
                // in the combined result.
                iCheckState |= ((LoggerObject)ch.Extension).ManageErrorStatus(
                        LoggerObject.UniqueStatusId.ErrorNotAllowedEqualStationNames,
                        Resources.ErrorNotAllowedEqualStationNames,
                        anyDoubledChildrenArePresent);
            }
            return iCheckState;
        }

        public override ConfigurationState CheckConfiguration()
        {
            return base.CheckConfiguration() | CheckStationNames();
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
            {
                return string.Empty;
            }

            // File creation mode, limit and size come from this parent, so export stops with
            // nothing written when the parent is another type.
            DatasetFileFormatJ1939Dm1Log dffJ1939Dm1Log = MalNode.ParentExtension as DatasetFileFormatJ1939Dm1Log;
            if (dffJ1939Dm1Log == null)
            {
                return string.Empty;
            }

            MalNode.SetCurrentOperation(Resources.CurrentOperationExportingJ1939);

            iw.WriteOpenTag("j1939");
            iw.WriteParameter("name", ExportName, DatalogParameterType.String);
            iw.WriteParameter("alias", ExportAlias, DatalogParameterType.String);
            iw.WriteParameter("source", string.Empty, DatalogParameterType.String);
            DoExportTriggerConfig(iw);
            iw.WriteParameter("datafilecreation", dffJ1939Dm1Log.DatafileCreation.ToString(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("datafilecreationonlimit", dffJ1939Dm1Log.DatafileCreationLimit, DatalogParameterType.Bool);
            iw.WriteParameter("datafilesize", dffJ1939Dm1Log.DataFileSize, DatalogParameterType.MegabyteToByte);
            // One station entry is written per child that can export itself, in child order.
            foreach (IMalNode node in MalNode.ChildMalNodeList.Where(x => ((LoggerObject)x.Extension).CanExport()))
            {
                iw.WriteParameter("station", node.Name, DatalogParameterType.String);
            }
            iw.WriteParameter("skiptimespan", MalNode, DatalogParameterType.Milliseconds);
            iw.WriteParameter("writetimestamp", MalNode, DatalogParameterType.Bool);
            iw.WriteParameter("discardifempty", MalNode.ParentMalNode, DatalogParameterType.Bool);
            ((DatasetFileFormatBase)MalNode.ParentExtension).DoExportFileTrigger(iw);
            iw.WriteCloseTag("j1939");

            return string.Empty;
        }

        public static void DoExport(DatalogConfigurationWriter iw, IMalNode malNode)
        {
            // Only children whose extension is this class are exported, each writing its own j1939
            // block.
            var child = ((LoggerObject)malNode.Extension).GetChildNodesByExtensionType(typeof(DatasetJ1939Dm1Log));

            foreach (IMalNode node in child)
            {
                ((DatasetJ1939Dm1Log)node.Extension).DoExport(iw);
            }
        }
    }
}
