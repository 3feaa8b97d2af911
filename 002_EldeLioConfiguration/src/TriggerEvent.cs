/*
 * A transfer event bound to a trigger by its name parameter. When the trigger selection opens,
 * triggers already named by sibling trigger events are left out of the list. The node name follows
 * the chosen trigger name. Export writes one triggerevent block per exportable child target, each
 * holding the trigger name and that target's own export.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using Properties = EldeLio.Configuration.Properties;

namespace EldeLio
{
  public class TriggerEvent : TransferEvent, ITriggerConfiguration
  {
    public TriggerEvent()
      : base("name", Properties.Resources.EventTrigger)
    {
    }

    [ExcludeFromCodeCoverage]
    public override void ShowTriggerSelection(IMalNode[] nodes)
    {
      // Collects the non-empty trigger names that TriggerEvent nodes under the same parent already
      // use.
      List<string> usedTriggerList = MalNode.ParentMalNode.GetChildListOfType("TriggerEvent", false)
                                             .Select(o => o.ReadParameterValue("name", string.Empty).ToString())
                                             .Where(o => String.IsNullOrEmpty(o) == false)
                                             .ToList();

      // Only active triggers that are not already in use are offered for selection.
      List<IMalNode> triggers = GetActiveTriggerList().Where(x => !usedTriggerList.Contains(x.Name))
                                                      .ToList();

      ShowTriggerSelection(nodes, "name", SelectionOptions, triggers);
    }

    public void NotificationParameterName(string newValue)
    {
      bool empty = String.IsNullOrEmpty(newValue);
      // An empty name gives the default TriggerEvent label; otherwise the label is the trigger
      // name, a space and the Event text, e.g. Start becomes "Start Event".
      MalNode.Name = empty ? Properties.Resources.TriggerEvent : newValue + " " + Properties.Resources.Event;
    }

    public override ConfigurationState CheckConfiguration()
    {
      // The states are OR-combined, so any flag raised by the base check or the trigger check
      // carries into the result.
      return ConfigurationState.Ok | base.CheckConfiguration() | CheckTriggerConfiguration();
    }

    public override string DoExport(DatalogConfigurationWriter iw)
    {
      if(CanExport() == false)
        return string.Empty;

      MalNode.SetCurrentOperation(Properties.Resources.CurrentOperationExportingTriggerEvent);

      // Each exportable target gets its own triggerevent block, and targets that cannot export are
      // skipped.
      foreach(IMalNode child in MalNode.ChildMalNodeList)
      {
        if(((Target)child.Extension).CanExport())
        {
          iw.WriteOpenTag("triggerevent");
          iw.WriteParameter("name", MalNode, DatalogParameterType.String);
          ((Target)child.Extension).DoExport(iw);
          iw.WriteCloseTag("triggerevent");
        }
      }

      return string.Empty;
    }
  }
}
