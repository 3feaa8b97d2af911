/*
 * Patches the Triggers node after loading and provides static export of the events and triggers
 * sections from a node list. The events export has two exclusive forms: if any active notification
 * is linked to a sub-configuration, only those notifications are written. Otherwise it writes
 * event triggers, monitoring channels and notifications whose trigger is not among the exported
 * event triggers. Either section is left out entirely when there is nothing to put in it.
 */
using System.Collections.Generic;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
  // only to split the gui element "Triggers"
  public class Triggers : LoggerObject, IPatchAfterLoad
  {
    #region IPatchAfterLoad Implementation

    public bool PatchingDone { get; private set; }

    public void PatchAfterLoad(int major, int minor, int revision)
    {
      // Only for major version 15, the first TriggerAudio child is removed; for every version the
      // node is then activated and marked as patched.
      if(major == 15)
      {
        IMalNode audioTrigger = MalNode.GetFirstChildOfType("TriggerAudio", false);
        if(audioTrigger != null)
          audioTrigger.ParentMalNode.RemoveComponent(audioTrigger);
      }

      MalNode.Active = true;
      PatchingDone = true;
    }

    #endregion

    public static void DoExportEvents(DatalogConfigurationWriter iw, List<IMalNode> nodes)
    {
      List<IMalNode> notificationNodeList = nodes.Where(x => x.Active && x.Extension is NotificationBase).ToList();
      List<IMalNode> linkedNotificationNodeList = notificationNodeList.Where(x => ((NotificationBase)x.Extension).IsLinkedToSubConfig).ToList();

      // Linked notifications take precedence, and the early return skips event triggers and
      // monitoring output completely.
      if(linkedNotificationNodeList.Count > 0)
      {
        iw.WriteOpenTag("events");
        foreach(IMalNode node in linkedNotificationNodeList)
          ((NotificationBase)node.Extension).DoExportSubConfigNotification(iw);
        iw.WriteCloseTag("events");
        return;
      }

      List<IMalNode> notLinkedNotificationNodeList = notificationNodeList.Where(x => !((NotificationBase)x.Extension).IsLinkedToSubConfig).ToList();

      List<IMalNode> eventTriggerNodeList = nodes.Where(x => x.Active && x.Extension is IEventTrigger).ToList();
      // Without event triggers, unlinked notifications or monitoring channels, no events element
      // is written.
      if(eventTriggerNodeList.Count == 0 && notLinkedNotificationNodeList.Count == 0 && Monitoring.GetMonitoringChannelList(nodes).Count == 0)
        return;

      iw.WriteOpenTag("events");
      foreach(IMalNode node in eventTriggerNodeList)
        ((IEventTrigger)node.Extension).ExportTriggerAsEvent(iw);

      Monitoring.DoExportMonitoringChannels(iw, nodes);

      // Only notifications whose trigger name matches none of the exported event trigger nodes are
      // exported as missing notifications.
      NotificationBase.DoExportMainConfigMissingNotifications(iw, notLinkedNotificationNodeList.Where(x => !eventTriggerNodeList.Any(t => t.Name == ((NotificationBase)x.Extension).NotificationTriggerName)).ToList());

      iw.WriteCloseTag("events");
    }

    public static void DoExportTriggers(DatalogConfigurationWriter iw, List<IMalNode> nodes)
    {
      List<IMalNode> triggerNodeList = nodes.Where(x => x.Extension is ITriggersTrigger && x.Active).ToList();
      // Script trigger groups in fixed mode are excluded.
      List<IMalNode> scriptTriggerGroupNodeList = nodes.Where(x => x.Extension is ScriptTriggerGroup && x.Active && ((ScriptTriggerGroup)x.Extension).FixedMode == false).ToList();

      if(triggerNodeList.Count == 0 && scriptTriggerGroupNodeList.Count == 0)
        return;

      iw.WriteOpenTag("triggers");

      // All trigger nodes are written before the script trigger groups.
      foreach(IMalNode node in triggerNodeList)
        ((ITriggersTrigger)node.Extension).ExportTriggerAsTrigger(iw);

      foreach(IMalNode node in scriptTriggerGroupNodeList)
        ((ScriptTriggerGroup)node.Extension).ExportTriggerAsTrigger(iw);

      iw.WriteCloseTag("triggers");
    }
  }
}
