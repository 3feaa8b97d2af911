/*
 * Shared behavior for triggers: it keeps a trigger registered as a formula variable while active,
 * keeps its custom storage links in step with creation, loading, renaming, activation and
 * deletion, and exports it as an event. On rename, the change is pushed to every trigger
 * configuration node and the system node, to channel and formula references, and to trigger group
 * assignments. It also reports a warning when an assigned trigger group name has no matching group
 * node.
 */
using System.Collections.Generic;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Acquisition.Model;
using Properties = EldeLio.Configuration.Properties;

namespace EldeLio
{
  public class TriggerBase : FormulaOwner, ITrigger, IFormulaOperand
  {
    //-----------------------------------------------------------------------------
    public enum TriggerMode : byte
    {
      edge_pos = 0,
      edge_neg = 1,
      state    = 2
    }

    public TriggerBase()
      : base("term")
    {
    }

    public override bool IsTrigger => true;

    public virtual TriggerSelectionOptions SelectionOptions => TriggerSelectionOptions.Selectable;

    public override void InitAfterUserCreate()
    {
      DeletionRequested = false;
      // Display and monitoring triggers keep their names; every other trigger type gets its name
      // made unique among triggers.
      if(MalNode.TypeName != "TriggerDisplay" && MalNode.TypeName != "MonitoringTrigger")
        ModifyName(NodeSearchMode.Triggers);

      // The operand being initialized is published on the workspace owner while the variable is
      // set and formulas are revalidated, then cleared again.
      GetFormulaWorkspaceOwner().OperandCurrentlyBeingInitialized = this;
      Logger logger = GetSystem();

      // Only an active node inside a system is registered as a variable.
      if(logger != null && MalNode.Active)
      {
        logger.SetVariable(this, MalNode.Name, MalNode.Reference);
        logger.ValidateInvalidFormulas(string.Empty);
      }

      GetFormulaWorkspaceOwner().OperandCurrentlyBeingInitialized = null;

      // Add custom links
      CustomLinkManager.AddLinks(MalNode, CustomLinkType.TriggerForStorage);
    }

    public override void CleanupBeforeUserDelete()
    {
      // The flag is set before the operand and links are removed, and before the base cleanup
      // runs.
      DeletionRequested = true;

      RemoveOperand();

      // Remove custom links
      CustomLinkManager.RemoveLinks(MalNode, CustomLinkType.TriggerForStorage);

      base.CleanupBeforeUserDelete();
    }

    public override void InitAfterLoad()
    {
      DeletionRequested = false;

      // Add custom links
      CustomLinkManager.AddLinks(MalNode, CustomLinkType.TriggerForStorage);
    }

    public override string ValidationPropertyName(string newName)
    {
      // The new name is rejected if any other trigger node already uses it; the node's own name is
      // not counted as a clash.
      if(GetTriggerList().Any(x => x != MalNode && x.Name == newName))
        return Properties.Resources.ErrorNotAllowedEqualNames;

      return base.ValidationPropertyName(newName);
    }

    public virtual void NotificationPropertyName(string newName)
    {
      // The event carries both the current and the previous reference and name, so receivers can
      // map old references to new ones.
      ReferenceChangedEventArgs referenceEvent = new ReferenceChangedEventArgs(MalNode.Reference, PreviousReference, newName, PreviousName);

      IList<IMalNode> triggerConfigNodes = ((LoggerObject)MalNode.MalSystem.Extension).GetChildNodesByInterfaceType(typeof(ITriggerConfiguration));
      // The system node is added to the list so that it, too, receives the reference change.
      triggerConfigNodes.Add(MalNode.MalSystem);

      foreach(IMalNode triggerConfigNode in triggerConfigNodes)
        ((ITriggerConfiguration)triggerConfigNode.Extension).TriggerOnReferenceChanged(referenceEvent);

    ChannelReferenceChanged(referenceEvent, newName);
      FormulaScriptExpression.OperandReferenceChanged(MalNode.MalSystem, referenceEvent);
      // Rename custom links
      CustomLinkManager.RenameLinks(MalNode, CustomLinkType.TriggerForStorage);

      UpdateTriggerGroupNames(newName, PreviousName);
    }

    public void UpdateTriggerGroupNames(string newName, string previousName)
    {
      // Only standard, cyclic and level triggers have their group assignments rewritten.
      List<TriggerBase> configTriggers = GetTriggerList().Where(x => x.TypeName == "TriggerStandard" || x.TypeName == "TriggerCyclic" || x.TypeName == "TriggerLevel")
                                                         .Select(y => (TriggerBase)y.Extension)
                                                         .ToList();

      foreach(TriggerBase configTrigger in configTriggers)
      {
        // Check if the trigger is assigned to the renamed trigger group
        int previousNameIndex = configTrigger.AssignedTriggerGroups.IndexOf(previousName);
        // Only the first matching entry is replaced, e.g. ["A","G1"] with G1 renamed to G2 becomes
        // ["A","G2"].
        if(previousNameIndex != -1)
        {
          List<string> assignedTriggerGroups = configTrigger.AssignedTriggerGroups;
          assignedTriggerGroups[previousNameIndex] = newName;
          // The changed list is written back through the property setter.
          configTrigger.AssignedTriggerGroups = assignedTriggerGroups;
        }
      }
    }

    public override void ChangeNotificationActive(bool newValue)
    {
      if(newValue)
      {
        // Activating registers the trigger as a variable and deactivating removes it, both before
        // the base handler runs and the links are switched.
        GetSystem().SetVariable(this, MalNode.Name, MalNode.Reference);
      }
      else
      {
        GetSystem().RemoveVariable(this);
      }

      base.ChangeNotificationActive(newValue);

      // Change activation of custom links
      CustomLinkManager.ActivateLinks(MalNode, CustomLinkType.TriggerForStorage, newValue);
    }

    /// <summary>
    /// Writes a trigger element with an actions element inside. For audio-in events attached to a
    /// trigger group, the actions hold a nested state-mode trigger named with a _grouped suffix,
    /// e.g. Start becomes Start_grouped.
    /// </summary>
    public virtual void ExportTriggerAsEvent(DatalogConfigurationWriter iw)
    {
      if(CanExport() == false)
        return;
      MalNode.SetCurrentOperation(Properties.Resources.CurrentOperationExportingTriggerEvent);

      iw.WriteOpenTag("trigger");
      iw.WriteParameter("name", MalNode.Name, DatalogParameterType.String);

      iw.WriteOpenTag("actions");

      AudioInEvent audioInEvent = MalNode.Extension as AudioInEvent;
      if(audioInEvent != null && audioInEvent.IsTriggerAttachedToAnyTriggerGroup())
      {
        iw.WriteOpenTag("trigger");
        iw.WriteParameter("name", MalNode.Name + "_grouped", DatalogParameterType.String);
        iw.WriteParameter("mode", TriggerMode.state.ToString(), DatalogParameterType.StringWithoutInvComma);

        audioInEvent.DoExportTriggerGroups(iw);

        iw.WriteCloseTag("trigger");
      }

      // The notification section is written only when the trigger is not linked to a
      // sub-configuration.
      if(IsLinkedToSubConfig == false)
        NotificationMessage.DoExportNotificationSection(MalNode, iw);

      iw.WriteCloseTag("actions");

      iw.WriteCloseTag("trigger");
    }

    public ConfigurationState CheckLinkedTriggerGroups()
    {
      ConfigurationState result = ConfigurationState.Ok;

      bool isWarning = false;
      List<string> linkedMissingTriggerGroupList = new List<string>();
      List<string> usedTriggerGroupList = AssignedTriggerGroups;

      if(usedTriggerGroupList.Count > 0)
      {
        List<string> existingTriggerGroupNames = GetTriggerList().Where(x => x.TypeName == "TriggerGroup" || x.TypeName == "ScriptTriggerGroup")
                                                             .Select(x => x.Name)
                                                             .ToList();

        // Each assigned group name is checked against the TriggerGroup and ScriptTriggerGroup node
        // names, e.g. assigned ["A","B"] with only A present leaves ["B"].
        linkedMissingTriggerGroupList = usedTriggerGroupList.Where(x => !existingTriggerGroupNames.Contains(x)).ToList();

        isWarning = linkedMissingTriggerGroupList.Count > 0;
      }

      // The warning is always passed to ManageWarningStatus, with isWarning false when nothing is
      // missing; missing names are joined with semicolons.
      return result | ManageWarningStatus(UniqueStatusId.WarningTriggerGroupMissing, string.Format(Properties.Resources.WarningTriggerGroupNotDefined, string.Join(";", linkedMissingTriggerGroupList)), isWarning);
    }
  }
}
