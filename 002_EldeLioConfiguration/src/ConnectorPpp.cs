/*
 * Ties a PPP connector node to a DataTransferConnectionPpp node under the system's
 * DataTransfer/Targets branch. The shared lookup helper creates that node on demand, and creating,
 * renaming or deleting the connector keeps the two in step. When a configuration older than major
 * version 17 is loaded, children with two legacy type ids are moved under a new PppWakeOn node. It
 * also validates PINs and names and limits where PppWakeOn may be added.
 */
using System.Collections.Generic;
using System.Linq;

using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Model;

using Properties = EldeLio.Configuration.Properties;

namespace EldeLio
{
  public class ConnectorPpp : LoggerObject, IPatchAfterLoad, ISupportSubConfig
  {
    #region Overrides

    public override void InitAfterUserCreate()
    {
      GetOrCreateDataTransferConnectionPppNode();
      if (HiddenOption_AutoCreateStatisticNodes)
        MalNode.AddComponent("PppStatus");
    }

    public override void CleanupBeforeUserDelete()
    {
      // The lookup helper creates a missing connection node, which is then removed right away.
      var node = GetOrCreateDataTransferConnectionPppNode();
      if (node != null)
        node.ParentMalNode.RemoveComponent(node, false);

      Mails.ConnectorDeleted(MalNode);
    }

    #endregion

    #region IPatchAfterLoad

    public virtual bool PatchingDone { get; private set; }

    public virtual void PatchAfterLoad(int major, int minor, int revision)
    {
      // Migration runs only for major versions below 17 and only when children exist; the flags at
      // the end are set in every case.
      if (major < 17)
        if (MalNode.ChildMalNodeList.Count > 0)
        {
          var newpppwakeon = MalNode.AddComponent("PppWakeOn");

          foreach (var childmalnode in MalNode.ChildMalNodeList)
          {
            var newchildtypename = string.Empty;
            var paramname = string.Empty;
            // Each legacy type id maps to a new child type and the single parameter that holds its
            // value; children of other types stay where they are.
            switch (childmalnode.TypeId)
            {
              case "31434145-0022-002A-3143-414520202020":
                newchildtypename = "PppWakeOnCall";
                paramname = "number";
                break;
              case "31434145-0022-002B-3143-414520202020":
                newchildtypename = "PppWakeOnText";
                paramname = "passphrase";
                break;
              default:
                continue;
            }

            var newmalnode = newpppwakeon.AddComponent(newchildtypename);
            newmalnode.Active = childmalnode.Active;
            newmalnode.Name = childmalnode.Name;
            newmalnode.Comment = childmalnode.Comment;
            newmalnode.SetParameter(paramname, childmalnode.ReadParameterValue(paramname, string.Empty));

            childmalnode.ParentMalNode.RemoveComponent(childmalnode);
          }
        }
      MalNode.Active = true;
      PatchingDone = true;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Returns an empty string for an accepted value and a resource message otherwise: null or
    /// empty passes, a length outside 4 to 8 fails, and "12a4" fails while "1234" passes.
    /// </summary>
    public string ValidateParameterPin(string newValue)
    {
      if (string.IsNullOrEmpty(newValue))
        return string.Empty;

      if (newValue.Length < 4 || newValue.Length > 8)
        return Properties.Resources.ValidationPinLengthFailure;

      if (newValue.All(char.IsDigit))
        return string.Empty;
      return Properties.Resources.ValidationPinNotDigitFailure;
    }

    /// <summary>
    /// Names are compared case-sensitively against every connector among the system's direct
    /// children.
    /// </summary>
    public override string ValidationPropertyName(string newName)
    {
      //Alle Connector-Namen müssen eindeutig sein.
      if (((IMalNode)MalNode.MalSystem).ChildMalNodeList.Where(x => x.Extension is Connector).ToList().Any(x => x.Name == newName))
        return Properties.Resources.ErrorNotAllowedEqualNames;

      return base.ValidationPropertyName(newName);
    }

    public void NotificationPropertyName(string newValue)
    {
      var node = GetOrCreateDataTransferConnectionPppNode();
      if (node != null)
        node.Name = newValue;

      Mails.RenameConnector(MalNode);
    }

    /// <summary>
    /// Any type other than PppWakeOn is always addable.
    /// </summary>
    public bool IsChildNodeAddable(string typeName)
    {
      if (typeName == "PppWakeOn")
      {
        string systemtype = ((IMalNode)MalNode.MalSystem).TypeName;
        if (systemtype == "SystemLoggerArcos10" ||
            systemtype == "SystemLoggerArcos15" ||
            systemtype == "SystemLoggerBarros" ||
            systemtype == "SystemLoggerBarros20")
          return true;
        return false;
      }
      return true;
    }

    /// <summary>
    /// Only the PppWakeOn parent of the first wake-on node exports, and it keeps just its own
    /// children from the list.
    /// </summary>
    public static void DoExportSettings(DatalogConfigurationWriter iw, List<IMalNode> nodes)
    {
      List<IMalNode> l = nodes.Where(x => x.TypeName == "PppWakeOnCall" || x.TypeName == "PppWakeOnText").ToList();
      if (l.Count > 0)
        if (l[0].ParentExtension is PppWakeOn)
          ((PppWakeOn)l[0].ParentExtension).DoExport(iw, nodes);
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Returns null when DataTransfer or Targets is missing; otherwise returns the first
    /// DataTransferConnectionPpp, adding one named after this connector if none exists.
    /// </summary>
    private IMalNode GetOrCreateDataTransferConnectionPppNode()
    {
      IMalNode n = null;

      var dtnode = ((IMalNode)MalNode.MalSystem).GetFirstChildOfType("DataTransfer");
      if (dtnode != null)
      {
        var tgtnode = dtnode.GetFirstChildOfType("Targets");
        if (tgtnode != null)
        {
          n = tgtnode.GetFirstChildOfType("DataTransferConnectionPpp");

          if (n == null)
            n = ((Targets)tgtnode.Extension).AddComponent("DataTransferConnectionPpp", MalNode.Name);
        }
      }
      return n;
    }

    #endregion
  }
}
