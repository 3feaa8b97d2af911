/*
 * A wake-on-text entry that holds a passphrase parameter, warns when it is empty, and exports it
 * as a wakeontext element.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;

using Properties = EldeLio.Configuration.Properties;

namespace EldeLio
{
  public class PppWakeOnText : LoggerObject, ISupportSubConfig
  {
    public override void InitAfterUserCreate()
    {
      base.InitAfterUserCreate();

      ModifyName(NodeSearchMode.Local);
    }

    public string Passphrase
    {
      get
      {
        // A missing parameter is read as an empty string, which CheckPassphrase then reports as
        // empty.
        return MalNode.ReadParameterValue("passphrase", string.Empty).ToString();
      }
    }

    public ConfigurationState CheckPassphrase()
    {
      var state = ConfigurationState.Ok;
      state |= ManageWarningStatus(UniqueStatusId.WarningPppWakeOnTextPassphraseEmpty, Properties.Resources.WarningPppWakeOnTextPassphraseEmpty, string.IsNullOrEmpty(Passphrase));
      return state;
    }

    public override ConfigurationState CheckConfiguration()
    {
      var state = ConfigurationState.Ok;
      state |= CheckPassphrase();
      return state;
    }

    public override string DoExport(DatalogConfigurationWriter iw)
    {
      // Nothing is written when CanExport is false; an empty string is returned either way.
      if (!CanExport())
        return string.Empty;

      iw.WriteOpenTag("wakeontext");

      iw.WriteParameter("passphrase", MalNode, DatalogParameterType.StringWithoutInvComma);

      iw.WriteCloseTag("wakeontext");
      return string.Empty;
    }
  }
}
