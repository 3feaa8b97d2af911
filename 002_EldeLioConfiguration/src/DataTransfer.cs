/*
 * Writes the "datatransfer" section of a datalog configuration by walking the node tree. It first
 * writes a default connection type taken from the Targets subtree. It then asks each
 * TransferEvents, Targets and DataTransferSettings child to export itself, in that order. A static
 * entry point filters a node list for DataTransfer nodes and exports each one.
 */
using System.Collections.Generic;
using System.Linq;
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class DataTransfer : LoggerObject, ISupportSubConfig
    {
        public override void InitAfterUserCreate()
        {
            InitAfterUserCreateForChildren();
        }

        /// <summary>
        /// Searches the children of every Targets child for the first DataTransferConnection whose
        /// "default" parameter is true, and yields its Type (for example "lan"). If nothing is
        /// flagged, FirstOrDefault gives null, the cast of null succeeds, ?.Type stays null and the
        /// result becomes "none". The &amp;&amp; keeps the bool cast away from non-connection
        /// nodes.
        /// </summary>
        private string Default => ((DataTransferConnection)MalNode.ChildMalNodeList
                                    .Where(x => x.Extension is Targets)
                                    .SelectMany(targets => targets.ChildMalNodeList)
                                    .FirstOrDefault(x => x.Extension is EldeLio.DataTransferConnection 
                                                      && (bool)x.GetParameter("default"))
                                                      ?.Extension)?.Type ?? "none";

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            // Every path returns an empty string; a node that cannot be exported writes no tags at
            // all.
            if (!CanExport())
                return string.Empty;

            MalNode.SetCurrentOperation(Resources.CurrentOperationExportingDataTransfer);
            iw.WriteOpenTag("datatransfer");

            // Default data transfer type
            iw.WriteParameter("default", Default, DatalogParameterType.StringWithoutInvComma);

            // Events
            foreach (var childMalNode in MalNode.GetChildListOfType("TransferEvents", false))
                ((TransferEvents)childMalNode.Extension).DoExport(iw);

            // Targets
            foreach (var childMalNode in MalNode.GetChildListOfType("Targets", false))
            {
                ((Targets)childMalNode.Extension).DoExport(iw);
            }

            // Settings
            foreach (var childMalNode in MalNode.GetChildListOfType("DataTransferSettings", false))
                ((DataTransferSettings)childMalNode.Extension).DoExport(iw);

            iw.WriteCloseTag("datatransfer");

            return string.Empty;
        }

        public static void DoExportDataTransfer(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            // A null or empty list writes nothing.
            if (nodes == null || nodes.Count == 0) return;
            foreach (var malNode in nodes.Where(x => x.TypeName == "DataTransfer"))
                ((DataTransfer)malNode.Extension).DoExport(iw);
        }
    }
}
