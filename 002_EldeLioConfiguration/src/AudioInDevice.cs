namespace EldeLio
  {

  using System.Collections.Generic;
  using System.Linq;
  using EldeLio.Configuration.Properties;
  using CALVETIX.IPEmotion.Acquisition.MalApi;
  using CALVETIX.Shared.Types;

  /// <summary>
  /// Audio In interface. Contains either a single Audio In CASM2T3L or a complex audio device (e.g. VoCAN).
  /// </summary>
  public class AudioInDevice : LoggerObject, ILicensedFeature, ISupportSubConfig
    {
    /// <summary>
    /// Matched against TypeName in DoExportSettings. A device type that is not listed here is left
    /// out of the group export.
    /// </summary>
    private static readonly string[] AudioDeviceTypeNames = new string[] { "AudioIn CASM2T3L Device", "AudioIn VoCAN Device" };

    // In order to work you must update html flag IDs (table-names) also, if you update constant value!
    public string LicenceIdentifier
      {
      get
        {
        return ("AUDIO");
        }
      }

    /// <summary>
    /// A device placed below a CAN connector switches that connector to acknowledge mode and tells
    /// the user through a status message. Children are initialised only after that.
    /// </summary>
    public override void InitAfterUserCreate()
      {
      // If audio is placed on CAN:
      IMalNode connectorCan = this.GetAncestorWithExtensionType(typeof(ConnectorCan));
      if (connectorCan != null)
        {
        ((IMalConnectorCan)connectorCan).UseAcknowledge = true;
        connectorCan.AddStatusInformation (Resources.InformationCanConnectorUseAcknowledge);
        }
      this.InitAfterUserCreateForChildren();
      }

    public override void CleanupBeforeUserDelete()
      {
      this.CleanupBeforeUserDeleteForChildren();
      }

    public override bool CanExport()
      {
      // If audio is placed on CAN:
      IMalNode connectorCan = this.GetAncestorWithExtensionType(typeof(ConnectorCan));
      // A device below an inactive CAN connector is never exported, whatever its own configuration
      // check says.
      if (connectorCan != null && connectorCan.Active == false)
        {
        return false;
        }
      return this.CheckConfiguration() == ConfigurationState.Ok;
      }

    /// <summary>
    /// Alle Kanalnamen in der Konfiguration müssen eindeutig sein 
    /// Hierfür werden sie zunächst in einer Liste auf dem System gesammelt
    /// Anschließend wird eine Abfrage durchgeführt, ob der aktuelle Kanalname doppelt ist.
    /// </summary>
    private ConfigurationState CheckPropertyName()
      {
      // The candidates are AudioInDevice nodes two levels below every CAN connector (through
      // AudioInModule) and DisplayOpenAbk nodes under Displays. Names must be unique across both
      // sets.
      List<IMalNode> list = Connector.GetAllConnectorNodesOfSystem(this.MalNode.MalSystem).Where(x => x.Extension is ConnectorCan).SelectMany(can => can.ChildMalNodeList)  // Anlegen Liste mit allen Kanalnamen unter allen CAN Verbindungen
                            .Where(child => child.Extension is AudioInModule).SelectMany(audio => audio.ChildMalNodeList)                    // Hinzufügen aller AudioInDevice-Nodes
                            .Where(device => device.Extension is AudioInDevice).ToList();
      list.AddRange(((IMalNode)MalNode.MalSystem).ChildMalNodeList.Where(x => x.Extension is Displays).SelectMany(x => x.ChildMalNodeList).Where(x => x.Extension is DisplayOpenAbk)); 
      // This node is excluded by comparing extensions, so a name that occurs only once raises no
      // warning.
      bool status = list.Any(x => x.Extension != this && x.Name == this.MalNode.Name);
      return (this.ManageWarningStatus(UniqueStatusId.ErrorNotAllowedEqualNames, Resources.ErrorNotAllowedEqualNames, status));  
      }

    public override ConfigurationState CheckConfiguration()
      {
      return ConfigurationState.Ok |
             this.CheckPropertyName(); // Kanalname muss auf dem gesamten System unique sein
      }

    // Gruppenexport für AudioIn_Hookup
    public static void DoExportSettings(DatalogConfigurationWriter iw, List<IMalNode> nodes)
      {
      // 0. Pre processing: Datalog-Conf buildung vorverarbeiten
      List<IMalNode> audioDevices = nodes.Where(x => AudioDeviceTypeNames.Contains(x.TypeName)).ToList();
      List<IMalNode> disAbk = nodes.Where(x => x.Extension is DisplayOpenAbk).ToList();

      // No "audio" element at all is written when there is neither an audio device nor a
      // Display-OpenABK node.
      if (audioDevices.Count == 0 && disAbk.Count == 0)
        {
        return;
        }

      // Devices are written before the abk entries. Each device's DoExport checks CanExport again
      // and may write nothing inside the element.
      iw.WriteOpenTag("audio");

      // Write configuration of audio devices
      foreach (IMalNode a in audioDevices)
        {
        ((LoggerObject)a.Extension).DoExport(iw);
        }

      // Write configuration of Display-OpenABK Devices
      foreach (IMalNode da in disAbk)
        {
        // Display-OpenABK konfigurieren
        iw.WriteOpenTag("abk");
        iw.WriteParameter("name", da.Name, DatalogParameterType.String);
        iw.WriteCloseTag("abk");
        }

      iw.WriteCloseTag("audio");
      }
    }
  }
