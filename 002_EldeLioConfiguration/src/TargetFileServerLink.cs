/*
 * Links a target's file server group to a file server. "transmit" (default true) is the active
 * flag, and "server" holds an address string that defaults to empty. The static export writes one
 * fileserver entry for each exportable link.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System.Collections.Generic;
using System.Linq;

namespace EldeLio
{
    public class TargetFileServerLink : CustomLink
    {
        protected override string ParameterNameLinkActive => "transmit";

        public override void SyncParameters()
        {
        }

        public override bool LinkActive
        {
            get => (bool)MalNode.ReadParameterValue(ParameterNameLinkActive, true);

            set => MalNode.SetParameter(ParameterNameLinkActive, value);
        }

        public string ServerAddr
        {
            // ToString turns the read value into a string, so an unset parameter yields the empty
            // default.
            get => MalNode.ReadParameterValue("server", string.Empty).ToString();

            set => MalNode.SetParameter("server", value);
        }

        public static void ExportFileServerLists(DatalogConfigurationWriter iw, IMalNode targetNode)
        {
            IMalNode linkList = targetNode.ChildMalNodeList.Find(x => x.TypeName == "TargetFileServerGroup");
            if (linkList == null)
            {
                return;
            }

            // Child nodes whose extension is not a TargetFileServerLink are skipped, as are links
            // that cannot export.
            List<TargetFileServerLink> links = linkList.ChildMalNodeList.Select(x => x.Extension as TargetFileServerLink).Where(link => (link != null) && link.CanExport()).ToList();
            // No fileserver_list element is written when no link is left.
            if (links.Count <= 0)
            {
                // no configured
                return;
            }

            iw.WriteOpenTag("fileserver_list");
            foreach (TargetFileServerLink fileServer in links)
            {
                iw.WriteOpenTag("fileserver");
                // The exported server value is this link node's name, not ServerAddr.
                iw.WriteParameter("server", fileServer.MalNode.Name, DatalogParameterType.String);
                iw.WriteCloseTag("fileserver");
            }
            iw.WriteCloseTag("fileserver_list");
        }
    }
}
