/*
 * Writes all Message nodes from a list inside one messages element, updating the system's
 * current-operation text before each one. The counter starts at zero, so three messages show 0/3,
 * 1/3 and 2/3. Nothing is written when the list is null or empty, or holds no Message.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System.Collections.Generic;
using System.Linq;

namespace EldeLio
{
    public class Message : LoggerObject
    {
        public static void DoExportMessages(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            if ((nodes == null) || (nodes.Count == 0))
                return;

            List<IMalNode> messages = nodes.Where(x => x.Extension is Message).ToList();
            if (messages.Count == 0)
                return;

            IMalSystem malSystem = nodes[0].MalSystem;

            iw.WriteOpenTag("messages");
            for (int i = 0; i < messages.Count; i++)
            {
                ((IMalNode)malSystem).SetCurrentOperation(
                    $"{Configuration.Properties.Resources.CurrentOperationExportingSignal} {i}/{messages.Count}");
                ((Message)messages[i].Extension).DoExport(iw);
            }
            iw.WriteCloseTag("messages");
        }
    }
}
