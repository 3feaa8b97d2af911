/*
 * Container for the audio-in event nodes; on user creation and deletion it forwards to the base
 * class helpers for its children.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using EldeLio.Configuration.HelperClasses;

namespace EldeLio
{
   /// <summary>
   /// Node class AudioInEvents representing the Events node.
   /// </summary>
   public class AudioInEvents : LoggerObject
   {
      #region Methods to initialize and cleanup user created nodes

      public override void InitAfterUserCreate()
      {
         InitAfterUserCreateForChildren();
      }

      public override void CleanupBeforeUserDelete()
      {
         CleanupBeforeUserDeleteForChildren();
      }
      #endregion
   }
}
