/*
 * A grouping node for audio input devices that passes creation setup and deletion cleanup on to
 * its child nodes.
 */
namespace EldeLio
  {

  using CALVETIX.IPEmotion.Acquisition.MalApi;

  /// <summary>
  /// Dient als Knoten für AudioInDevices
  /// </summary>
  public class AudioInModule : LoggerObject
    {
    public override void InitAfterUserCreate()
      {
      this.InitAfterUserCreateForChildren();
      }

    public override void CleanupBeforeUserDelete()
      {
      this.CleanupBeforeUserDeleteForChildren();
      }
    }
  }
