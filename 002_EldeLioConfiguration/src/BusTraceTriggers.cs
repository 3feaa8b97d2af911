using CALVETIX.IPEmotion.Acquisition.MalApi;
using System.Collections.Generic;
using System.Linq;
using EldeLio.Configuration.HelperClasses;
using EldeLio.Configuration.Properties;

namespace EldeLio
{

   /// Node class BusTraceTriggers representing the TraceTriggers node
   public class BusTraceTriggers : LoggerObject, ITriggerLinkStorageContainer, ICustomLinkContainer, IPatchAfterLoad, ISupportSubConfig
   {
      // state of the patch process. Set to true when patch is done
      public bool PatchingDone { get; private set; }

      public override void InitAfterUserCreate()
      {
         AddCustomLinks();
      }

      public void PatchAfterLoad(int major, int minor, int revision)
      {
         // Link repair runs only for configurations saved by the listed versions. Every load still
         // reaches SyncCustomLinks.
         if ((major == 15 && minor == 10 && revision < 3) ||
            (major == 15 && minor == 14 && revision < 1) ||
            (major == 16 && minor == 10 && revision < 2) ||
            (major == 17 && minor == 10 && revision < 1) ||
            (major == 18 && minor == 2 && revision == 0))
         {
            // restore all existing links if not inactivated
            List<IMalNode> triggerList = GetTriggerList();

            // remove links from trigger trace to non existing triggers or triggers that are activate 
            // -> automatic trace of changes in trigger settings
            foreach (IMalNode triggerLink in MalNode.ChildMalNodeList)
            {
               IMalNode trigger = triggerList.Find(x => x.Name == triggerLink.Name);
               if (trigger != null)
               {
                  // keep pointstate given as data in trace config into Traceactive data box
                  triggerLink.SetParameter("traceTrigger", triggerLink.Active);
                  triggerLink.Active = trigger.Active;
               }
               else
               {
                  // remove link of an event that is not present (anymore)
                  MalNode.RemoveComponent(triggerLink, false);
               }
            }
         }

         // create/update custom links, e.g. after copy&paste
         SyncCustomLinks();

         // Set only after the version patch and the link sync have both finished.
         PatchingDone = true;
      }

      #region ITriggerLinkStorageContainer / ICustomLinkContainer methods

      // Determine the type of link (if any) that is to be created for the selected linkTargetNode.
      public string GetLinkTypeName(IMalNode linkTargetNode)
      {
         // A trigger outside Monitoring is always linkable. Inside Monitoring, a TriggerGroup is
         // not. An empty string means no link can be made.
         if(linkTargetNode.Extension is TriggerBase)
         {
            if(linkTargetNode.GetAncestorOfType("Monitoring") == null)
            {
               return "BusTraceTrigger";
            }
            else
            {
               if (linkTargetNode.TypeName != "TriggerGroup")
               {
                  return "BusTraceTrigger";
               }
            }
         }
         return string.Empty;
      }

      // Return the list of possible link targets.
      public List<IMalNode> GetLinkTargetNodes()
      {
         return GetTriggerList().Where(x => GetLinkTypeName(x) != string.Empty).ToList();
      }

      // Initialize the custom link data of a newly created link.
      public void InitCustomLinkData(IMalNode linkTargetNode, IMalNode linkNode)
      {
         //no additional links are created
      }

      // Return the index suitable to define the order in which the added link has to be inserted into the list of links below this node.
      public int GetCustomLinkIndex(IMalNode linkTargetNode, IMalNode linkNode)
      {
         return TriggerGroup.GetTriggerGroupLinkIndex(linkNode);
      }

      // Return the name of the parameter that stores the type name of the custom link target node.
      public string GetCustomLinkTargetTypeNameParameter(IMalNode linkNode)
      {
         return "LinkedTriggerTypeName";
      }
      #endregion // Methods to handle links

      #region Check methods

      public ConfigurationState CheckStateOfCustomLinks()
      {
         var state = ConfigurationState.Ok;
         // Warns about a link that is inactive while its CustomLink reports LinkActive. Every
         // child must carry a CustomLink extension, or the cast throws InvalidCastException.
         var linkedPointsExistAndInactive = MalNode.ChildMalNodeList.Any(link => !link.Active && ((CustomLink) link.Extension).LinkActive );
         state |= ManageWarningStatus(UniqueStatusId.WarningTracedTriggerInactive, Resources.WarningTracedTriggerInactive, linkedPointsExistAndInactive);
         
         return state;
      }

      public override ConfigurationState CheckConfiguration()
      {
         return ConfigurationState.Ok | CheckStateOfCustomLinks();
      }
      #endregion // Check methods
   }
}
