/*
 * An audio-in trigger event whose selectability and export depend on whether its ConnectorCan
 * ancestor is active. For configurations saved by major version 15, it makes sure a "trig_audio"
 * trigger group exists when something references it, and it activates this event's entry there.
 * When an event is activated, conflicting sibling events are deactivated and each one is given a
 * status note.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System;
using System.Linq;
using EldeLio.Configuration.HelperClasses;
using EldeLio.Configuration.Properties;

namespace EldeLio
{
   /// <summary>
   /// Loggerobject class for an audio in event
   /// </summary>
   public class AudioInEvent : TriggerGroupTrigger, IEventTrigger, ITrigger, IPatchAfterLoad
   {
      public override TriggerSelectionOptions SelectionOptions
      {
         get
         {
            var connectorCanInstance = GetAncestorWithExtensionType(typeof(ConnectorCan));
            // It is not selectable only when a ConnectorCan ancestor exists and is inactive; with
            // no such ancestor it stays selectable.
            return connectorCanInstance != null && !connectorCanInstance.Active ? TriggerSelectionOptions.NotSelectable : TriggerSelectionOptions.Selectable | TriggerSelectionOptions.SelectableForNotification;
         }
      }

      // state of the patch process. Set to true when patch is done
      public bool PatchingDone { get; private set; }

      public void PatchAfterLoad(int major, int minor, int revision)
      {
         // only for software versions 15.x
         if (major == 15)
         {
            // This gathers the trigger names referenced by every ITriggerConfiguration node in the
            // system and patches only if one of them is "trig_audio".
            var triggerLinksExist = ((LoggerObject)((IMalNode)MalNode.MalSystem).Extension).GetChildNodesByInterfaceType(typeof(ITriggerConfiguration)).SelectMany(x => ((ITriggerConfiguration)x.Extension).ReferencedTriggerNames()).Any(x => x.Equals("trig_audio"));
            if (triggerLinksExist)
            {
               var triggers = ((IMalNode) MalNode.MalSystem).GetFirstChildOfType("Triggers", false);
               var triggerGroups = triggers?.GetFirstChildOfType("TriggerGroups", false);
               var trigAudio = triggerGroups?.ChildMalNodeList.Find(x => x.Name.Equals("trig_audio"));
               // The null-conditional chain skips creation when the Triggers or TriggerGroups node
               // is missing.
               if (trigAudio == null)
               {
                  trigAudio = triggerGroups?.AddComponent("TriggerGroup");
                  if (trigAudio != null)
                     trigAudio.Name = "trig_audio";
               }

               // The entry inside trig_audio is matched by this event's node name.
               var eventInTrigAudio = trigAudio?.ChildMalNodeList.Find(x => x.Name == MalNode.Name);
               if (eventInTrigAudio != null)
               {
                  // Set eventInTrigAudio triggerGroup child node active to keep trigger links active
                  eventInTrigAudio.Active = true;
               }
            }
         }

         // It is marked done for every version, including those that were not patched.
         PatchingDone = true;
      }

      public string buttonType
      {
         get
         {
            var returnValue = string.Empty;
            // Type names not listed here give an empty string.
            switch (MalNode.TypeName)
            {
               case "AudioInEventSingle":
                  returnValue = SignalBaseNames.AudioInEventSingle;
                  break;
               case "AudioInEventRed":
                  returnValue = SignalBaseNames.AudioInEventRed;
                  break;
               case "AudioInEventMicrophone":
                  returnValue = SignalBaseNames.AudioInEventMicrophone;
                  break;
            }
            return returnValue;
         }
      }

      public override void ChangeNotificationActive(bool newActiveState)
      {
         base.ChangeNotificationActive(newActiveState);

         // Each deactivated sibling gets this text, formatted with the name of the event that was
         // just activated.
         var statusText = string.Format(Resources.InformationAudioInEventDisabled, MalNode.Name);

         // After a rule is activated, all other audioIn rules are deactivated
         if ((MalNode.TypeName == "AudioInEventSingle") & newActiveState)
         {
            // Activating a single event deactivates every other active sibling, whatever its type.
            var audioInEvents = MalNode.ParentMalNode.ChildMalNodeList.Where(x => x != MalNode && x.Active);
            foreach (var audioInEvent in audioInEvents)
            {
               audioInEvent.Active = false;
               audioInEvent.AddStatusInformation(statusText);
            }
         }
         if ((MalNode.TypeName != "AudioInEventSingle") & newActiveState)
         {
            // Activating a non-single event deactivates only single events, so several non-single
            // events can stay active together.
            var audioInEventSingles = MalNode.ParentMalNode.ChildMalNodeList.Where(x => x.TypeName == "AudioInEventSingle" && x.Active);
            foreach (var audioInEventSingle in audioInEventSingles)
            {
               audioInEventSingle.Active = false;
               audioInEventSingle.AddStatusInformation(statusText);
            }
         }
      }

      public override bool CanExport()
      {
         // Unlike SelectionOptions, having no ConnectorCan ancestor at all blocks export.
         var connectorCanInstance = GetAncestorWithExtensionType(typeof(ConnectorCan));
         // only export if connector of the event is activated
         return connectorCanInstance != null && connectorCanInstance.Active;
      }
   }
}
