/*
 * A wake-on-call entry that holds a number parameter, raises warnings when the number is empty or
 * not made only of digits, and exports it as a wakeoncall element.
 */
using System;
using System.Text.RegularExpressions;

using CALVETIX.IPEmotion.Acquisition.MalApi;

using Properties = EldeLio.Configuration.Properties;

namespace EldeLio
{
  public class PppWakeOnCall : LoggerObject, ISupportSubConfig
  {
    public override void InitAfterUserCreate()
    {
      base.InitAfterUserCreate();

      ModifyName(NodeSearchMode.Local);
    }

    public string Number
    {
      get
      {
        return MalNode.ReadParameterValue("number", string.Empty).ToString();
      }
    }

    public ConfigurationState CheckNumber()
    {
      var state = ConfigurationState.Ok;
      state |= ManageWarningStatus(UniqueStatusId.WarningPppWakeOnCallNumberEmpty, Properties.Resources.WarningPppWakeOnCallNumberEmpty, string.IsNullOrEmpty(Number));
      // The pattern matches any character outside 0 to 9, so "0049 171" raises the invalid warning
      // because of its space; an empty number matches nothing and raises only the empty warning.
      state |= ManageWarningStatus(UniqueStatusId.WarningPppWakeOnCallNumberInvalid, Properties.Resources.WarningPppWakeOnCallNumberInvalid, new Regex("[^0-9]").IsMatch(Number)); // Regex verwenden! Die Methode Char.IsDigit() schliesst auch andere Zeichen als [0-9] mit ein
      return state;
    }

    public override ConfigurationState CheckConfiguration()
    {
      var state = ConfigurationState.Ok;
      state |= CheckNumber();
      return state;
    }

    public override string DoExport(DatalogConfigurationWriter iw)
    {
      // When CanExport is false nothing is written; the method returns an empty string in both
      // cases.
      if (!CanExport())
        return string.Empty;

      iw.WriteOpenTag("wakeoncall");

      // Parameter-Block
      iw.WriteParameter("number", MalNode, DatalogParameterType.StringWithoutInvComma);

      iw.WriteCloseTag("wakeoncall");
      return string.Empty;
    }
  }
}
