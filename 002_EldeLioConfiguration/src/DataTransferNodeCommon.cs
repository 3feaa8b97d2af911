/*
 * Writes the server entries found under a node into the datalog configuration: file servers first,
 * then time servers, then Azure servers, each by calling the DoExport of that server's extension.
 */
using CALVETIX;
using CALVETIX.Shared.Model;
using CALVETIX.Visual.Dialogs;
using CALVETIX.Shared.Base;
using CALVETIX.Shared.Base.ErrorHandling;

using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class DataTransferNodeCommon
    {
        public static void ExportServerNodes(IMalNode malNode, DatalogConfigurationWriter iw)
        {
            // Only the first FileServerNode container is used, and when none exists the file
            // server group is skipped; each child's Extension must be a FileServer or the cast
            // throws.
            IMalNode fileNodes = malNode.GetFirstChildOfType("FileServerNode", false);
            if (fileNodes != null)
            {
                foreach (IMalNode currNode in fileNodes.ChildMalNodeList)
                {
                    ((FileServer)currNode.Extension).DoExport(iw);
                }
            }

            IMalNode timeNodes = malNode.GetFirstChildOfType("TimeServerNode", false);
            if (timeNodes != null)
            {
                foreach (IMalNode currNode in timeNodes.ChildMalNodeList)
                {
                    ((TimeServer)currNode.Extension).DoExport(iw);
                }
            }

            IMalNode azureNodes = malNode.GetFirstChildOfType("AzureServerNode", false);
            if (azureNodes != null)
            {
                foreach (IMalNode currNode in azureNodes.ChildMalNodeList)
                {
                    ((AzureServer)currNode.Extension).DoExport(iw);
                }
            }
        }
    }
}
