/*
 * Groups wake-on call and text nodes and forwards the create and delete hooks to them. It exports
 * them as a ppp element that wraps a pppch element holding each child's own output. Only children
 * present in the given node list are written; a null or empty list, or no match, writes nothing.
 */
using System.Collections.Generic;
using System.Linq;

using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Model;

using Properties = EldeLio.Configuration.Properties;

namespace EldeLio
{
  public class PppWakeOn : LoggerObject, ISupportSubConfig
  {
    #region LoggerObject

    public override void InitAfterUserCreate()
    {
      InitAfterUserCreateForChildren();
    }

    public override void CleanupBeforeUserDelete()
    {
      CleanupBeforeUserDeleteForChildren();
    }

    #endregion

    #region Export

    public void DoExport(DatalogConfigurationWriter iw, List<IMalNode> nodes)
    {
      if (nodes == null || nodes.Count == 0)
        return;

      var wakeoncalls = MalNode.ChildMalNodeList.Where(nodes.Contains).ToList();           // Verifizieren, dass child-nodes auch in liste enthalten sind
      if (wakeoncalls.Count == 0)
        return;

      iw.WriteOpenTag("ppp");

      iw.WriteOpenTag("pppch");

      foreach (var wakeoncall in wakeoncalls)
      {
        ((LoggerObject)wakeoncall.Extension).DoExport(iw);
      }

      iw.WriteCloseTag("pppch");

      iw.WriteCloseTag("ppp");

      // Reached only after at least one child has been written.
      MalNode.AddStatusInformation(Properties.Resources.InformationRequiredHardwareUmtsHspaR);
    }

    #endregion
  }
}
