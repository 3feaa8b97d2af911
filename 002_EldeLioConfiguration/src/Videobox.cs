namespace EldeLio
  {

  using System;
  using System.Collections.Generic;
  using System.Linq;
  using EldeLio.Configuration.Properties;
  using CALVETIX.IPEmotion.Acquisition.MalApi;
  using CALVETIX.Shared.Types;

  /// <summary>
  /// Videobox channel with a fixed IP setup, exported as a numbered "videobox" entry inside a
  /// "video" element.
  /// </summary>
  public class Videobox : LoggerObject, IEthernetDevice
    {

    // DHCP via the videobox configuration service is not supported
    public bool? Dhcp
      {
      get
        {
        return null;
        }
      }
    
    /// <summary>
    /// IP address of the Videobox
    /// </summary>
    public uint Address
      {
      get
        {
        // Reads "network", just like Network, so Address and Network always return the same value;
        // 0 when unset.
        return ((uint)MalNode.ReadParameterValue("network", 0u));
        }
      }
    
    /// <summary>
    /// Netmask of the Videobox
    /// </summary>
    public uint Netmask
      {
      get
        {
        return ((uint)MalNode.ReadParameterValue("netmask", 0u));
        }
      }

    /// <summary>
    /// The network address object belongs to.
    /// </summary>
    public uint Network
      {
      get
        {
        return ((uint)MalNode.ReadParameterValue("network", 0u));
        }
      }
    

    /// <summary>
    /// Array of the network addresses object belongs to.
    /// </summary>
    public uint[] NetworkList
      {
      get
        {
        return (new uint[] { this.Network });
        }
      }

    /// <summary>
    /// Range of channel numbers handed out by AutoAssignParameterNum.
    /// </summary>
    enum ChannelNumberLimit : ushort
      {
      Min = 1,
      Max = 60000
      }

    public override void InitAfterUserCreate()
      {
      // The name is made unique first, then the lowest free number is assigned, then the children
      // are initialised.
      this.ModifyName(NodeSearchMode.Local);
      this.AutoAssignParameterNum();
      this.InitAfterUserCreateForChildren();
      }

    private void AutoAssignParameterNum()
      {
      // Picks the lowest number from 1 upwards that no sibling Videobox uses; siblings with 1 and
      // 3 give 2. If all 60000 are taken, "num" stays unchanged.
      for (ushort p = (ushort)ChannelNumberLimit.Min; p <= (ushort)ChannelNumberLimit.Max; p++)     // 60000 is max. datalog-Conf channel number
        {
        // A sibling without a "num" value counts as using 1.
        bool channelNumberAlreadyUsed = this.MalNode.ParentMalNode.GetChildListOfType("Videobox", false).Any(x => p == Convert.ToUInt16(x.ReadParameterValue("num", 1)) && x.Extension != this);
        if (channelNumberAlreadyUsed == false)
          {
          this.MalNode.SetParameter("num", p);
          break;
          }
        }
      }

    /// <summary>
    /// Checks the IP address of the Videobox + check for collisions.
    /// </summary>
    public ConfigurationState CheckIpAndSubnetMask()
      {
      ConfigurationState configurationState = ConfigurationState.Ok;

      // (1) Check correctness
      bool networkIdentifierMatch = (this.Network == 0) || (this.Netmask == 0) || ((this.Network & ~this.Netmask) != 0);       // Network identifier of network address and subnet mask already matching?      - if not, networkbase will be in error state (red).

      // (2) Check collision with other ethernet devices
      bool ipCollision = ConnectorEth.GetAllIEthernetDeviceNodesOfSystem(this.MalNode.MalSystem).Where (
                         x => 
                         {
                         IEthernetDevice eth = x.Extension as IEthernetDevice;
                         if (eth == null)
                           {
                           return (false);
                           }
                         return ((x.Extension != this) && (x.Active == true) && ((eth.Dhcp == null || eth.Dhcp == false))); // Sind die Geräte aktiv?
                         }).Any(x => (((IEthernetDevice)x.Extension).Network == (this.Network & this.Netmask))); // Sind die Subnetze gleich?
 
      // An inactive Videobox never carries this warning.
      bool status = this.MalNode.Active && (networkIdentifierMatch || ipCollision);
      configurationState |= this.ManageWarningStatus(UniqueStatusId.WarningIpAddressAndSubnetMustBeProperlySet, Resources.NetworkAddressMustBeProperlySet, status);
      return (configurationState);
      }

    // Check ob der Textstring der Kanalbezeichnung (name) unique ist.
    // Bei einem Duplikat wird ein Error Status am Knoten gesetzt.
    // Nach Korrektur der Channel-Bezeichnung wird der Error-Status Flag im Knoten am Ende von CheckConfiguration rückgesetzt
    public ConfigurationState CheckChannelNameUnique()
      {
      ConfigurationState configurationState = ConfigurationState.Ok;
      // The count includes this node, so more than one means a duplicate.
      bool showMessage = this.MalNode.ParentMalNode.GetChildListOfType("Videobox", false).Count(x => x.Name == this.MalNode.Name) > 1;
      configurationState |= this.ManageErrorStatus(UniqueStatusId.ErrorNotAllowedEqualNames, Resources.ErrorNotAllowedEqualNames, showMessage);
      return (configurationState);
      }

    // Check, ob die Nummer nur einmal belegt ist
    // Grund: Dashboard-Datalog-Konf schreibt Einträge in Tabelle
    // Datalogger bestätigt nach dem Übertragen mit Anzahl der Inhalte der Datalog-Konf-Tabellen
    // Gleiche Tabellengrößen kommen bei doppelten Nummern vor und Datalog-Konf wird als erfolgreich bestätigt
    public ConfigurationState CheckChannelNumberUnique()
      {
      ConfigurationState configurationState = ConfigurationState.Ok;
      // The count includes this node; the reason for unique numbers is given above.
      bool showMessage = this.MalNode.ParentMalNode.GetChildListOfType("Videobox", false).Count(x => (UInt16)x.GetParameter("num") == (UInt16)this.MalNode.GetParameter("num")) > 1;
      configurationState |= this.ManageErrorStatus(UniqueStatusId.ErrorChannelNumberAlreadyAssigned, Resources.ErrorChannelNumberAlreadyAssigned, showMessage);
      return (configurationState);
      }

    public override ConfigurationState CheckConfiguration()
      {
      // The | operator runs every check even after one fails, so all statuses are refreshed in one
      // pass.
      return ConfigurationState.Ok |
             this.CheckIpAndSubnetMask() | 
             this.CheckChannelNumberUnique() |
             CheckChannelNameUnique();
      }

    public override string DoExport(DatalogConfigurationWriter iw)
      {
      if(this.CanExport() == false)
        {
        return string.Empty;
        }

      this.MalNode.SetCurrentOperation(Resources.CurrentOperationExportingVideobox);
      // Videobox-Channel konfigurieren
      iw.WriteOpenTag("videobox");
      // "num", "network" and "netmask" are taken from the node's parameters by name; alias comes
      // from the node name.
      iw.WriteParameter("num", this.MalNode, DatalogParameterType.Integer);
      iw.WriteParameter("alias", this.MalNode.Name, DatalogParameterType.String);
      iw.WriteParameter("network", this.MalNode, DatalogParameterType.IpV4Addr);
      iw.WriteParameter("netmask", this.MalNode, DatalogParameterType.IpV4Addr);
      iw.WriteCloseTag("videobox");
      return (string.Empty);
      }

    public static void DoExportSettings(DatalogConfigurationWriter iw, List<IMalNode> nodes)
      {
      // Pre processing: Datalog-Conf buildung vorverarbeiten - hier nur Abklärung ob Videoboxen vorhanden, sonst nichts machen
      List<IMalNode> videobox = nodes.Where(x => x.TypeName == "Videobox").ToList();
      // No "video" element is written when there is no Videobox or every Videobox is inactive.
      if (videobox.Count <= 0)
        {
        return;
        }
      if (videobox.All(x => x.Active == false))     // Ein Knoten ist aktiv -> Export ist OK
        {
        return;
        }

      // Every Videobox is passed on, including inactive ones; DoExport skips those that cannot
      // export.
      iw.WriteOpenTag("video");

      // Write configuration of Videobox Devices
      foreach (IMalNode vb in videobox)
        {
        ((Videobox)vb.Extension).DoExport(iw);
        }
      iw.WriteCloseTag("video");
      }
    }
  }
