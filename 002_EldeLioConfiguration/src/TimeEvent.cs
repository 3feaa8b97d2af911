/*
 * Exports a time-based transfer event to the datalog configuration writer. For each child target
 * that can export, it writes one timeevent block with the schedule keyword, the minute, hour, day
 * and month parameters, and then the target's own export. The keyword comes from the node's type
 * name.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using Properties = EldeLio.Configuration.Properties;

namespace EldeLio
{
  public class TimeEvent : TransferEvent
  {
    /// <summary>
    /// Maps the node type name to a schedule keyword, e.g. TransferEventTimeWeekly becomes weekly;
    /// an unknown type name gives an empty string.
    /// </summary>
    public string Type
    {
      get
      {
        switch(MalNode.TypeName)
        {
          case "TransferEventTimeDaily":
            return "daily";
          case "TransferEventTimeHourly":
            return "hourly";
          case "TransferEventTimeMonthly":
            return "monthly";
          case "TransferEventTimeWeekly":
            return "weekly";
          case "TransferEventTimeYearly":
            return "yearly";
           default:
             return string.Empty;
        }
      }
    }

    public override string DoExport(DatalogConfigurationWriter iw)
    {
      if(CanExport() == false)
        return string.Empty;

      MalNode.SetCurrentOperation(Properties.Resources.CurrentOperationExportingTimeEvent);

      foreach(IMalNode child in MalNode.ChildMalNodeList)
      {
        if(((Target)child.Extension).CanExport())
        {
          iw.WriteOpenTag("timeevent");
          iw.WriteParameter("type",   Type,    DatalogParameterType.StringWithoutInvComma);
          // The four schedule parameters are passed the node itself as their source, not literal
          // values, and are always written in this order.
          iw.WriteParameter("minute", MalNode, DatalogParameterType.Integer);
          iw.WriteParameter("hour",   MalNode, DatalogParameterType.Integer);
          iw.WriteParameter("day",    MalNode, DatalogParameterType.Integer);
          iw.WriteParameter("month",  MalNode, DatalogParameterType.Integer);
          ((Target)child.Extension).DoExport(iw);
          iw.WriteCloseTag("timeevent");
        }
      }

      // Output goes only to the writer; the returned string is always empty.
      return string.Empty;
    }
  }
}
