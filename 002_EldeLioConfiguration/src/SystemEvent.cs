/*
 * Exports a system transfer event to the datalog configuration writer. For each child target that
 * can export, it writes one systemevent block holding the event's type keyword, then lets that
 * target write its own content. The keyword is derived from the node's type name.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using Properties = EldeLio.Configuration.Properties;

namespace EldeLio
{
  public class SystemEvent : TransferEvent
  {
    /// <summary>
    /// Maps the node type name to the keyword written out, e.g. TransferEventSystemStartup becomes
    /// startup; any other type name gives an empty string.
    /// </summary>
    public string Type
    {
      get
      {
        switch(MalNode.TypeName)
        {
          case "TransferEventSystemDatasetClosed":
            return "datasetclosed";
          case "TransferEventSystemShutdown":
            return "shutdown";
          case "TransferEventSystemStartMeasurement":
            return "measstart";
          case "TransferEventSystemStartRecording":
            return "recordingstart";
          case "TransferEventSystemStartup":
            return "startup";
          case "TransferEventSystemStopMeasurement":
            return "measstop";
          case "TransferEventSystemStopRecording":
            return "recordingstop";
          case "TransferEventSystemUsbPlugged":
            return "usbplugged";
           default:
             return string.Empty;
        }
      }
    }

    public override string DoExport(DatalogConfigurationWriter iw)
    {
      if(CanExport() == false)
        return string.Empty;

      MalNode.SetCurrentOperation(Properties.Resources.CurrentOperationExportingSystemEvent);

      // Each exportable target gets its own systemevent block, so two exportable targets give two
      // blocks with the same type; targets that cannot export are skipped.
      foreach(IMalNode child in MalNode.ChildMalNodeList)
      {
        if(((Target)child.Extension).CanExport())
        {
          iw.WriteOpenTag("systemevent");
          iw.WriteParameter("type", Type, DatalogParameterType.StringWithoutInvComma);
          ((Target)child.Extension).DoExport(iw);
          iw.WriteCloseTag("systemevent");
        }
      }

      // All output goes through the writer; both return paths give an empty string.
      return string.Empty;
    }
  }
}
