using System.Linq;
using EldeLio.Configuration.HelperClasses;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using Properties = EldeLio.Configuration.Properties;

namespace EldeLio
{
   /// <summary>
   /// Management class for trigger options of Aktor displays. Belongs to the displaty node.
   /// (Parent of LedX child nodes)
   /// </summary>
   public class AudioInLeds : LoggerObject, IPatchAfterLoad
   {
      // state of the patch process. Set to true when patch is done
      public bool PatchingDone { get; private set; }

      public void PatchAfterLoad(int major, int minor, int revision)
      {
         if (major == 15)
         {
            var instance = 1;
            // ToList takes a snapshot because children are removed inside the loop. Each old child
            // is replaced in order by a fresh "AudioInLed1", "AudioInLed2" and so on, without its
            // previous parameters. Three children become AudioInLed1 to AudioInLed3.
            foreach (var child in MalNode.ChildMalNodeList.ToList())
            {
               MalNode.RemoveComponent(child);
               MalNode.AddComponent("AudioInLed" + instance);
               instance++;
            }
         }

         PatchingDone = true;
      }

      #region Methods to initialize user created nodes

      public override void InitAfterUserCreate()
      {
         InitAfterUserCreateForChildren();
      }

      #endregion
   }

   // LedX child node
   public class AudioInLed : TriggerConfigWithSingleTrigger, ITriggerConfiguration
   {
      public AudioInLed()
         : base("trigger", Properties.Resources.Trigger, TriggerSelectionOptions.Selectable)
      {
      }

      #region Methods to check configuration

      public override ConfigurationState CheckConfiguration()
      {
         return CheckTriggerConfiguration(true, false);
      }
      #endregion

      /* Cpmnode example
	   * 
	   * led1_trigger:	trig_1
	   * led2_trigger:	trig_talla
	   */

      public override string DoExport(DatalogConfigurationWriter iw)
      {
         // ledIndex defaults to 1. For ledIndex 2 the written key is "led2_trigger".
         var ledIndex = (int)MalNode.ReadParameterValue("ledIndex", 1);

         iw.WriteParameter($"led{ledIndex}_trigger", MalNode.ReadParameterValue("trigger", string.Empty), DatalogParameterType.String);
         return string.Empty;
      }
   }
}
