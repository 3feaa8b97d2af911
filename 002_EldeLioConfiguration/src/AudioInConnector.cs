using EldeLio.Configuration.HelperClasses;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
   /// <summary>
   /// Connector node that only forwards user create and delete handling to its child nodes. It has
   /// no parameters or checks of its own.
   /// </summary>
   public class AudioInConnector : LoggerObject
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
      #endregion // Methods to initialize and cleanup user created nodes
    }

   /// <summary>
   /// Class added for backward compatibility. OpenABK display has no longer a subconfiguration
   /// It is kept to be able to remove subconfiguration from configuration
   /// </summary>
   public class AudioInConnectorOpenAbkDisplay : AudioInConnector, ISupportSubConfig
   {
   }
}
