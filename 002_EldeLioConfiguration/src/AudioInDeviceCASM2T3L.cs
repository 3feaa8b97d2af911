/*
 * Writes one casm2t3l block of the datalog configuration for a single audio input device. The
 * block holds the device's name, the channel number of an enclosing CAN connector if there is one,
 * the exports of its LED children, and the event nodes that trigger its two buttons.
 */
namespace EldeLio
  {

  using CALVETIX.IPEmotion.Acquisition.MalApi;

  /// <summary>
  /// Describes a single AudioIn device. Can be placed on 1000, 1000LIGHT, 1010ds and 1020ds systems.
  /// </summary>
  public class AudioInDeviceCASM2T3L : AudioInDevice
    {
    /// <summary>
    /// Export der AudioIn Daten.
    /// </summary>
    /// <param name="iw">Instanz der Klasse datalogConfigurationWriter</param>
    public override string DoExport(DatalogConfigurationWriter iw)
      {
      // CanExport fails when the device sits under an inactive CAN connector or when its
      // configuration check is not Ok, and then nothing is written, not even an empty tag pair.
      if (this.CanExport() == false)
        {
        return string.Empty;
        }
      iw.WriteOpenTag("casm2t3l");
      iw.WriteParameter("name", this.MalNode.Name, DatalogParameterType.String);
      IMalNode canNode = this.GetAncestorWithExtensionType(typeof(ConnectorCan));
      if (canNode != null)
        {
        iw.WriteParameter("chnum", ((ConnectorCan)canNode.Extension).ChannelNumber, DatalogParameterType.Ushort);
        }
      // Each child of the LEDs node writes its own part inside the still open casm2t3l tag through
      // its own DoExport.
      IMalNode audioInLeds = this.MalNode.ChildMalNodeList.Find(x => x.Extension is AudioInLeds);
      if (audioInLeds != null)
        {
        foreach (IMalNode node in audioInLeds.ChildMalNodeList)
          {
          ((LoggerObject)node.Extension).DoExport(iw);
          }
        }

      IMalNode audioInEvents = this.MalNode.ChildMalNodeList.Find(x => x.Extension is AudioInEvents);
      if (audioInEvents != null)
        {
        IMalNode eventsRed = audioInEvents.GetFirstChildOfType("AudioInEventRed", false);
        if (eventsRed != null && eventsRed.Active)
          {
          iw.WriteParameter("button1_trigger", eventsRed.Name, DatalogParameterType.String);
          }

        IMalNode eventsMic = audioInEvents.GetFirstChildOfType("AudioInEventMicrophone", false);
        if (eventsMic != null && eventsMic.Active)
          {
          iw.WriteParameter("button2_trigger", eventsMic.Name, DatalogParameterType.String);
          }

        // This check runs after the red and microphone checks, so when the single event is active,
        // both button triggers name it in addition to any entries written above.
        IMalNode eventSingle = audioInEvents.GetFirstChildOfType("AudioInEventSingle", false);
        if (eventSingle != null && eventSingle.Active)
          {
          iw.WriteParameter("button1_trigger", eventSingle.Name, DatalogParameterType.String);
          iw.WriteParameter("button2_trigger", eventSingle.Name, DatalogParameterType.String);
          }
        }
      iw.WriteCloseTag("casm2t3l");
      return (string.Empty);
      }
    }
  }
