/*
 * Wraps the export of every child node in one transferevents element. Each child's own DoExport
 * decides what it writes, and if this node cannot export, not even the enclosing tags are written.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using Properties = EldeLio.Configuration.Properties;

namespace EldeLio
{
  public class TransferEvents : LoggerObject
  {
    public override string DoExport(DatalogConfigurationWriter iw)
    {
      if(CanExport() == false)
        return string.Empty;

      MalNode.SetCurrentOperation(Properties.Resources.CurrentOperationExportingTransferEvents);

      iw.WriteOpenTag("transferevents");
      foreach(IMalNode o in MalNode.ChildMalNodeList)
        ((LoggerObject)o.Extension).DoExport(iw);
      iw.WriteCloseTag("transferevents");

      return string.Empty;
    }
  }
}
