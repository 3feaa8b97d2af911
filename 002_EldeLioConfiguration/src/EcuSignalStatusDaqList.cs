/*
 * Adds a link to a DAQ list node to the ECU status signal, for DAQ-list configured and started
 * statuses. The node cannot be deleted from the GUI, and its deletion handler is attached both
 * when it is created and when it is loaded, then detached before user deletion. Export first
 * requires the linked DAQ list to be exportable and then the base class's parent-chain checks. The
 * term inserts the "LinkedDaqList" parameter between the ECU name and the keyword.
 */
using System;
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Types;

namespace EldeLio
{
  public class EcuSignalStatusDaqList : EcuSignalStatus
  {
    public IMalNode LinkedDaqListNode { get; set; }

    public override string BaseName
    {
      get
      {
        // Empty when no DAQ list is linked or it has no name.
        if (LinkedDaqListNode == null)
          return string.Empty;
        if (string.IsNullOrEmpty(LinkedDaqListNode.Name))
          return string.Empty;
        // A linked list "L1" of the started type gives "L1 started".
        return LinkedDaqListNode.Name + " "+StatusType;
      }
    }

    public override void InitAfterUserCreate ()
    {
      // no deletion from GUI allowed, changes only made from DAQListnode
      DeletionAllowed = false;
      MalNode.MalNodeDeletion += MalNode_MalNodeDeletion;

      base.InitAfterUserCreate ();
    }

    public override void InitAfterLoad ()
    {
      // no deletion from GUI allowed, changes only made from DAQListnode
      DeletionAllowed = false;
      MalNode.MalNodeDeletion += MalNode_MalNodeDeletion;
      base.InitAfterLoad ();
    }

    public override void CleanupBeforeUserDelete ()
    {
      MalNode.MalNodeDeletion -= MalNode_MalNodeDeletion;
      base.CleanupBeforeUserDelete ();
    }

    public override bool CanExport ()
    {
      if (LinkedDaqListNode == null)
        return false;
      // The linked node's extension is cast to LoggerObject, and its own CanExport must pass
      // before the parent chain is checked.
      if (!((LoggerObject) LinkedDaqListNode.Extension).CanExport ())
        return false;

      return base.CanExport ();

    }
    

    public override string DoExport (DatalogConfigurationWriter iw, IMalNode malNode)
    {
      if (!CanExport ())
        return string.Empty;

      // The DAQ list part comes from the "LinkedDaqList" parameter, not from LinkedDaqListNode;
      // for "E1" and "L1" it gives 'E1'.'L1'.started.
      string term = String.Format ("'{0}'.'{1}'.{2}",MalNode.ParentMalNode.ParentMalNode.ParentMalNode.Name, MalNode.GetParameter ("LinkedDaqList"), StatusType);

      iw.WriteOpenTag ("calc");

      iw.WriteParameter ("name", malNode.Name, DatalogParameterType.String);
      iw.WriteParameter ("term", term, DatalogParameterType.StringWithoutInvComma);

      iw.WriteCloseTag ("calc");

      return string.Empty;
    }
  }
}
