/*
 * Exports notifications that are bound to triggers: each NotificationMessage writes a notification
 * element with a title, a text and a display or logfile target. DoExportNotificationSection
 * gathers mails and notification messages from the whole system. It exports only those that are
 * active, not linked to a sub-configuration, and bound by trigger name to the given node.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System.Collections.Generic;
using System.Linq;
using Properties = EldeLio.Configuration.Properties;

namespace EldeLio
{
    public class NotificationMessage : NotificationBase
    {
        /// <summary>
        /// Registers under the NotificationTrigger key and can be selected both as a trigger and as
        /// a notification trigger.
        /// </summary>
        public NotificationMessage() : base("NotificationTrigger", Properties.Resources.Trigger, TriggerSelectionOptions.Selectable | TriggerSelectionOptions.SelectableForNotification) { }

        /// <summary>
        /// Renames the node using a local node search and seeds the default title; the base
        /// InitAfterUserCreate is not called here.
        /// </summary>
        public override void InitAfterUserCreate()
        {
            ModifyName(LoggerObject.NodeSearchMode.Local);
            MalNode.SetParameter(ParamNotificationTitle, DefaultTitle);
        }

        public override ConfigurationState CheckConfiguration()
        {
            // The three check results are OR-combined with Ok, so a problem flagged by any of them
            // stays set in the result.
            return ConfigurationState.Ok | CheckTriggerConfiguration() | CheckNotificationTitle() | CheckNotificationText();
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
            {
                return string.Empty;
            }

            iw.WriteOpenTag("notification");
            // The notification title, not the node name, is exported as the notification name.
            iw.WriteParameter("name", GetNotificationTitle(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter(ParamNotificationText, GetNotificationText(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter(ParamNotificationTextType, GetNotificationTextType(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteOpenTag("target");
            // Only the DisplayMessageStandard type targets the display; every other type targets
            // the logfile.
            string targetName = MalNode.TypeName == "DisplayMessageStandard" ? "display" : "logfile";
            iw.WriteParameter("name", targetName, DatalogParameterType.StringWithoutInvComma);
            iw.WriteCloseTag("target");
            iw.WriteCloseTag("notification");

            return string.Empty;
        }

        /// <summary>
        /// Exports mails first, then logfile messages, then display messages. Matching uses exact
        /// equality between malNode.Name and each item's TriggerName, so renaming a trigger unbinds
        /// its notifications.
        /// </summary>
        public static void DoExportNotificationSection(IMalNode malNode, DatalogConfigurationWriter iw)
        {
            // Mails
            IEnumerable<IMalNode> mails = ((IMalNode)malNode.MalSystem).ChildMalNodeList.Where(x => x.Extension is Mails).SelectMany(logfiles => logfiles.ChildMalNodeList).ToList();
            foreach (IMalNode mail in mails)
            {
                Mail m = mail.Extension as Mail;
                if (m != null && m.MalNode.Active && !m.IsLinkedToSubConfig && malNode.Name == m.TriggerName)
                {
                    m.DoExport(iw);
                }
            }

            // Logfiles
            List<IMalNode> allLogfileMsgs = new List<IMalNode>(((IMalNode)malNode.MalSystem).ChildMalNodeList.Where(x => x.Extension is LogfileMessages)
                                                          .SelectMany(logfiles => logfiles.ChildMalNodeList).Where(x => x.Extension is NotificationMessage));

            // Displays
            allLogfileMsgs.AddRange(((IMalNode)malNode.MalSystem).ChildMalNodeList.Where(x => x.Extension is Displays).SelectMany(displays => displays.ChildMalNodeList)
                                  .Where(x => x.Extension is DisplayBase).SelectMany(display => display.ChildMalNodeList).Where(x => x.TypeName == "DisplayMessages")
                                  .SelectMany(messages => messages.ChildMalNodeList).Where(x => x.Extension is NotificationMessage).ToList());

            // Display messages are reached through each display's DisplayMessages child nodes and
            // are appended after the logfile messages.
            foreach (IMalNode msg in allLogfileMsgs)
            {
                NotificationMessage n = msg.Extension as NotificationMessage;
                if (n != null && n.MalNode.Active && !n.IsLinkedToSubConfig && malNode.Name == n.TriggerName)
                {
                    n.DoExport(iw);
                }
            }
        }
    }
}
