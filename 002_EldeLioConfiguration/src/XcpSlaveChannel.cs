namespace EldeLio
  {
  using EldeLio.Configuration.Properties;
  using CALVETIX.IPEmotion.Acquisition.MalApi;
  using CALVETIX.Shared.Types;

  /// <summary>
  /// Dieser Knoten wird freigeben durch den Kanalknoten - ist er verlinkt wird eine Warnung ausgegeben,
  /// wenn dhcp gesetzt ist.
  /// </summary>
  public class XcpSlaveChannel : ConnectorLink
    {
    /// <summary>
    /// If the MalLinkServer IPEmotion_CtC.exe runs in automated mode (e.g. by using XCP),
    /// than, it blocks the main IPEmotion.exe application
    /// and no other client application can operate on the Mal Server, e.g. IPEsetup.exe,
    /// which starts as a seperate process, e.g. for Videobox
    /// configuration. IPEsetup.exe starts successfully, but can't fetch
    /// any data of the current Datalog-Conf from Mal Server because IPEmotion.exe blocks.
    /// In Videobox Configuration not Datalog-Conf channels will be shown,
    /// because Mal Server reported that Datalog Configuration is empty.
    /// If you wan't to configure the Videobox via IPEsetup, you must set
    /// the Datalog-Conf channel to dhcp, follow this message to the related Datalog-Conf channel.
    /// </summary>
    protected override string ParameterNameLinkActive
      {
      get
        {
        // Node parameter that marks this link as active.
        return ("isXcpSlave");
        }
      }

    public ConfigurationState SetStatusWarningByDhcpServiceOfTheLinkedChannel()
      {
      ConfigurationState configurationState = ConfigurationState.Ok;
      IMalNode linkedChannel = this.LinkTargetNode;
      // The warning is raised only when the link is active, a target exists and its "dhcpc"
      // parameter is true. With no link target the check yields Ok.
      bool status = this.LinkActive && linkedChannel != null && (bool)linkedChannel.GetParameter("dhcpc");
      configurationState |= this.ManageWarningStatus(UniqueStatusId.WarningXcpSlaveCanNotOperatedWithDhcpEnabled, Resources.WarningXcpSlaveCanNotOperatedWithDhcpEnabled, status);
      return (configurationState);
      }

    public override ConfigurationState CheckConfiguration()
      {
      // The only check on this node is the DHCP warning on the linked channel.
      return ConfigurationState.Ok | this.SetStatusWarningByDhcpServiceOfTheLinkedChannel();
      }
    }
  }
