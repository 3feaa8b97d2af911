/*
 * Monitors one signal against an upper formula ("top_term") and a lower formula ("bottom_term"),
 * and exports signal_value rules. In out-of-range mode it writes two rules, one for signal >=
 * upper and one for signal < lower. In within-range mode it writes one boolean rule that combines
 * both bounds. The class keeps a hidden TriggerGroup child whose Active state follows the trigger
 * action and the node's own Active. In that group, only the child named like TriggerNode is marked
 * attached. It subscribes to the system Logger's PreSaveEvent when created or loaded and
 * unsubscribes before deletion. PatchAfterLoad converts the older output bit flags into display
 * and logfile actions.
 */
using System;
using System.Linq;
using EldeLio.Configuration.HelperClasses;
using EldeLio.Configuration.Properties;
using CALVETIX.Import.Interfaces;
using CALVETIX.Import.Interfaces.Constants;
using CALVETIX.Import.Interfaces.Constants.Datalog;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Types;

// ReSharper disable once CheckNamespace
namespace EldeLio
{
  public class MonitoringRangeChannel : MonitoringDoubleFormulaOwner, IPatchAfterLoad
  {
    /// <summary>
    /// The first parameter name is used by Formula and FormulaHandler (upper bound), the second by
    /// Formula2 and FormulaHandler2 (lower bound).
    /// </summary>
    public MonitoringRangeChannel () : base ("top_term", "bottom_term")
    {
    }

    #region LoggerObject members

    public override void InitAfterUserCreate ()
    {
      ((Logger) MalNode.MalSystem.Extension).PreSaveEvent += OnPreSaveEvent;
      base.InitAfterUserCreate ();
    }

    public override void InitAfterLoad ()
    {
      ((Logger) MalNode.MalSystem.Extension).PreSaveEvent += OnPreSaveEvent;
      base.InitAfterLoad ();
    }

    public override void CleanupBeforeUserDelete ()
    {
      ((Logger) MalNode.MalSystem.Extension).PreSaveEvent -= OnPreSaveEvent;
      base.CleanupBeforeUserDelete ();
    }

    #endregion

    /// <summary>
    /// Set true after every PatchAfterLoad call, whether or not the version matched.
    /// </summary>
    public bool PatchingDone { get; private set; }

    public void PatchAfterLoad (int major, int minor, int revision)
    {
      // Only files of version 15.10.0 are converted.
      if (major == 15 && minor == 10 && revision == 0)
      {
        int topOutput = (int) MalNode.ReadParameterValue ("TopOutput", 0);
        int bottomOutput = (int) MalNode.ReadParameterValue ("BottomOutput", 0);

        // Bit 0 of either output enables display and bit 1 enables the logfile: top 2 and bottom 1
        // turn on both actions.
        ActionDisplay = (((topOutput & 1) == 1) | ((bottomOutput & 1) == 1));
        ActionLogfile = (((topOutput & 2) == 2) | ((bottomOutput & 2) == 2));

        byte topPriority = (byte) MalNode.ReadParameterValue ("top_priority", (byte) 0);
        byte bottomPriority = (byte) MalNode.ReadParameterValue ("bottom_priority", (byte) 0);
        string topClass = MalNode.ReadParameterValue ("top_class", string.Empty).ToString ();
        string bottomClass = MalNode.ReadParameterValue ("bottom_class", string.Empty).ToString ();

        // The top value wins when it is set, so top priority 0 and bottom 4 gives 4; the class
        // falls back to the bottom one only when top is empty.
        HidPriority = topPriority > 0 ? topPriority : bottomPriority;
        HidClass = !string.IsNullOrEmpty (topClass) ? topClass : bottomClass;

        MalNode.AddStatusInformation (Resources.InformationPatchedDisplayParameters);

        // The trigger group is rebuilt from the patched action settings.
        InitTriggerNode ();
      }

      PatchingDone = true;
    }

    protected IMalNode GroupTriggerNode
    {
      // Searched anew on each access; null when no TriggerGroup child exists.
      get { return MalNode.ChildMalNodeList.Find (x => x.TypeName == "TriggerGroup"); }
    }

    protected override void InitTriggerNode ()
    {
      base.InitTriggerNode ();

      // Reuses an existing group or adds one; a failed add leaves nothing to set up.
      IMalNode groupTrigger = MalNode.ChildMalNodeList.Find (x => x.TypeName == "TriggerGroup") ?? MalNode.AddComponent("TriggerGroup");      
      if (groupTrigger == null)
        return;

      // A node "Limit" gets the group "Limit - TriggerGroup". The group starts inactive and hidden
      // until ManageGroupTriggerActiveProperty enables it.
      groupTrigger.Name = MalNode.Name + " - TriggerGroup";
      groupTrigger.Active = false;
      ((TriggerGroup) groupTrigger.Extension).ExportTriggerName = MalNode.Name;
      groupTrigger.Visible = false;
    }

    /// <summary>
    /// Gets the Monitoringtype as an enum from the MAL.
    /// </summary>
    /// <value> The type of the monitoring.</value>
    protected OperationMode Operation
    {
      // A stored 0 means out-of-range and 1 within-range, following the enum order.
      get { return (OperationMode) (int) MalNode.ReadParameterValue ("Operation", 0); }
    }

    protected double TopContinuity
    {
      get { return (double) MalNode.GetParameter ("top_continuity"); }
    }

    protected double BottomContinuity
    {
      get { return (double) MalNode.GetParameter ("bottom_continuity"); }
    }

    protected double TopRepeatinterval
    {
      get { return (double) MalNode.GetParameter ("top_repeatinterval"); }
    }

    protected double BottomRepeatinterval
    {
      get { return (double) MalNode.GetParameter ("bottom_repeatinterval"); }
    }

    protected bool TopEnableRepeatinterval
    {
      get { return (bool) MalNode.ReadParameterValue ("top_enableRepeatInterval", false); }
    }

    protected bool BottomEnableRepeatinterval
    {
      get { return (bool)MalNode.ReadParameterValue("bottom_enableRepeatInterval", false); }
    }

    public override void NotificationPropertyActive (bool newValue)
    { 
      base.NotificationPropertyActive(newValue);

      // The group state is re-evaluated with the current trigger action, because it depends on the
      // node's Active.
      ManageGroupTriggerActiveProperty(ActionTrigger);
    }

    

    private void ManageGroupTriggerActiveProperty(bool actionTrigger)
    {
      // Nothing happens until both the group and the trigger node exist.
      if (GroupTriggerNode == null || TriggerNode == null)
        return;

      // The group is disabled whenever the trigger action is off or the node is inactive.
      if (!actionTrigger || !MalNode.Active)
      {
        GroupTriggerNode.Active = false;
        return;
      }

      GroupTriggerNode.Active = true;

      // All children are detached first, so only the one named like TriggerNode ends up attached.
      foreach (IMalNode triggerNode in GroupTriggerNode.ChildMalNodeList)
      {
        triggerNode.SetParameter ("attachToGroup", false);
      }
      IMalNode custom = GroupTriggerNode.ChildMalNodeList.Find (x => x.Name == TriggerNode.Name);

      if (custom == null)
      {
        // When the matching child is missing, trigger links are added and the search is repeated.
        CustomLinkManager.AddLinks (TriggerNode, CustomLinkType.Trigger);
        custom = GroupTriggerNode.ChildMalNodeList.Find (x => x.Name == TriggerNode.Name);
      }
      custom.Active = true;
      custom.SetParameter ("attachToGroup", true);

    }

    public override void NotificationParameterActionTrigger(bool newValue)
    {
      base.NotificationParameterActionTrigger(newValue);

      ManageGroupTriggerActiveProperty(newValue);
    }

    public override string ValidationPropertyName (string newValue)
    {
      string result = base.ValidationPropertyName (newValue);

      // A base validation message is returned unchanged, and the group is not renamed.
      if (!string.IsNullOrEmpty (result))
        return result;

      if (GroupTriggerNode != null)
      {
        // The group name and exported trigger name follow the new node name.
        GroupTriggerNode.Name = newValue + " - TriggerGroup";
        ((TriggerGroup)GroupTriggerNode.Extension).ExportTriggerName = newValue;
      }



      return string.Empty;
    }

    public string ValidateFormulaTop(string newFormula)
    {
      // The current lower formula is validated again before the new upper one; only the upper
      // result is returned.
      ValidateFormula2(Formula2);

      return ValidateFormula(newFormula);

    }

    public string ValidateFormulaBottom(string newFormula)
    {
      // Mirror of ValidateFormulaTop: the upper formula is revalidated and the new lower formula's
      // result is returned.
      ValidateFormula(Formula);

      return ValidateFormula2(newFormula);
    }

    #region Implemenation of IExport
    
    public override ConfigurationState CheckConfiguration ()
    {
      // The base result and the formula check are combined as flags.
      return ConfigurationState.Ok | base.CheckConfiguration () | CheckFormula ();
    }

    private void DoExportOutOfRange (DatalogConfigurationWriter iw)
    {
      // first rule
      iw.WriteOpenTag ("signal_value");
      iw.WriteParameter ("name", MalNode.Name + " RangeUpper", DatalogParameterType.String);

      // Finds the channel by its Signal name among namespace signals; if none is found, an empty
      // signal is written.
      IMalChannel mc =
        MalNode.MalSystem.GetChannelList()
          .Find(x => x.Extension is SignalNamespace && x.Name == Signal);

      string signal = mc != null ? ((SignalNamespace) mc.Extension).NamespaceSignal : String.Empty;
            
      iw.WriteParameter ("signal", signal, DatalogParameterType.StringWithoutInvComma);
      // The upper rule fires on signal >= upper term and uses the top continuity and repeat
      // settings.
      iw.WriteParameter ("mode", Monitoring.OperationMode.gte.ToString (), DatalogParameterType.StringWithoutInvComma);
      iw.WriteParameter ("term", FormulaHandler.DoExport (), DatalogParameterType.StringWithoutInvComma);
      iw.WriteParameter ("continuity", TopContinuity, DatalogParameterType.Milliseconds);
      // The repeat interval is 0 when it is disabled.
      iw.WriteParameter ("repeatinterval", TopEnableRepeatinterval ? TopRepeatinterval : 0, DatalogParameterType.Milliseconds);

      ExportActions (iw);

      iw.WriteCloseTag ("signal_value");

      // second rule
      iw.WriteOpenTag ("signal_value");

      iw.WriteParameter ("name", MalNode.Name + " RangeLower", DatalogParameterType.String);
      iw.WriteParameter ("signal", signal, DatalogParameterType.StringWithoutInvComma);
      // The lower rule fires on signal < lower term and uses the bottom settings.
      iw.WriteParameter ("mode", Monitoring.OperationMode.lt.ToString (), DatalogParameterType.StringWithoutInvComma);
      iw.WriteParameter ("term", FormulaHandler2.DoExport (), DatalogParameterType.StringWithoutInvComma);
      iw.WriteParameter ("continuity", BottomContinuity, DatalogParameterType.Milliseconds);
      iw.WriteParameter ("repeatinterval", BottomEnableRepeatinterval? BottomRepeatinterval:0, DatalogParameterType.Milliseconds);

      // Both rules carry the same actions.
      ExportActions (iw);

      iw.WriteCloseTag ("signal_value");
    }

    private void DoExportWithinRange (DatalogConfigurationWriter iw)
    {
      // first rule
      iw.WriteOpenTag ("signal_value");
      iw.WriteParameter ("name", MalNode.Name + " RangeInside", DatalogParameterType.String);


      IMalChannel mc =
          MalNode.MalSystem.GetChannelList()
            .Find(x => x.Extension is SignalNamespace && x.Name == Signal);

      string signal = mc != null ? ((SignalNamespace)mc.Extension).NamespaceSignal : String.Empty;

      iw.WriteParameter ("signal", signal, DatalogParameterType.StringWithoutInvComma);
      iw.WriteParameter ("mode", Monitoring.OperationMode.@bool.ToString (), DatalogParameterType.StringWithoutInvComma);

      string wrappedSignal = SyntaxConverterBase.WrapVariableIPE(Signal);
      // The term is built as text: a wrapped signal W with bounds 100 and 10 gives "(W < 100) AND
      // (W >= 10)".
      string tmp = string.Format ("({0} < {1}) AND ({0} >= {2})", wrappedSignal, Formula, Formula2);

      // A temporary handler validates the combined term before exporting it, leaving the node's
      // own handlers untouched.
      FormulaHandler tmpHandler = new FormulaHandler(MalNode, string.Empty, GetFormulaWorkspaceOwner());
      tmpHandler.ValidateFormula (tmp, false);

      iw.WriteParameter ("term", tmpHandler.DoExport(tmp) , DatalogParameterType.StringWithoutInvComma);

      // This single rule uses only the top continuity and repeat settings.
      iw.WriteParameter ("continuity", TopContinuity, DatalogParameterType.Milliseconds);
      iw.WriteParameter ("repeatinterval", TopEnableRepeatinterval ? TopRepeatinterval : 0, DatalogParameterType.Milliseconds);

      ExportActions (iw);

      iw.WriteCloseTag ("signal_value");      
    }

    public override string DoExport (DatalogConfigurationWriter iw)
    {
      if (!CanExport ())
        return string.Empty;

      MalNode.SetCurrentOperation (Resources.CurrentOperationExportingMonitoring);

      // Any other operation value writes no rule.
      switch (Operation)
      {
        case OperationMode.LimitViolationOutOfRange:
          DoExportOutOfRange (iw);
          break;
        case OperationMode.LimitViolationWithinRange:
          DoExportWithinRange (iw);
          break;
      }

      return string.Empty;

    }

    #endregion

    protected enum OperationMode
    {
      LimitViolationOutOfRange,

      LimitViolationWithinRange
    }
  }
}
