/*
 * Writes one vocan block of the datalog configuration for a complex audio device. The block holds
 * its name, the channel number of an enclosing CAN connector, its LED children's exports and, when
 * active, the red event as the button one trigger.
 */
namespace EldeLio
  {

  using CALVETIX.IPEmotion.Acquisition.MalApi;

  /// <summary>
  /// Describes a single AudioIn device. Can be placed on 1000, 1000LIGHT, 1010ds and 1020ds systems.
  /// </summary>
  public class AudioInDeviceVoCAN : AudioInDevice
    {
    /// <summary>
    /// Export der AudioIn-Vocan Daten.
    /// </summary>
    public override string DoExport(DatalogConfigurationWriter iw)
      {
      // When CanExport fails, the whole block is skipped.
      if (this.CanExport() == false)
        {
        return string.Empty;
        }
      iw.WriteOpenTag("vocan");
      iw.WriteParameter("name", this.MalNode.Name, DatalogParameterType.String);
      IMalNode canNode = this.GetAncestorWithExtensionType(typeof(ConnectorCan));
      if (canNode != null)
        {
        iw.WriteParameter("chnum", ((ConnectorCan)canNode.Extension).ChannelNumber, DatalogParameterType.Ushort);
        }
      IMalNode audioInLeds = this.MalNode.ChildMalNodeList.Find(x => x.Extension is AudioInLeds);
      if (audioInLeds != null)
        {
        foreach (IMalNode led in audioInLeds.ChildMalNodeList)
          {
          ((LoggerObject)led.Extension).DoExport(iw);
          }
        }

      IMalNode audioInEvents = this.MalNode.ChildMalNodeList.Find(x => x.Extension is AudioInEvents);
      if (audioInEvents != null)
        {
        // Unlike the single device export, only the red event is looked up here, with true as the
        // second argument, and only button one gets a trigger.
        IMalNode eventsRed = audioInEvents.GetFirstChildOfType("AudioInEventRed", true);
        if (eventsRed != null && eventsRed.Active)
          {
          iw.WriteParameter("button1_trigger", eventsRed.Name, DatalogParameterType.String);
          }
        }

      iw.WriteCloseTag("vocan"); // vocan
      return (string.Empty);
      }
    }
  }
