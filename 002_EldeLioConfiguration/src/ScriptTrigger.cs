/*
 * Script trigger backed by a MAL node: its groups are one ';'-joined groupsList parameter, and its
 * type is stored as the integer of a TriggerTypes value, which ScriptTriggerType turns back into
 * the enum. Deletion first strips this trigger's name from linked trigger-group triggers, then
 * runs base cleanup; UpdateTriggerLinks rebuilds its custom links.
 */
using EldeLio.Configuration.Properties;
using CALVETIX.Acquisition;
using System;
using CALVETIX.Import;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System.Linq;
using ScriptEngine;

namespace EldeLio
{
    /// <summary>
    /// Represents Script element: ScriptTrigger
    /// </summary>
    public class ScriptTrigger : TriggerGroupTrigger
    {
        /// <summary>
        /// the script trigger must not be in the 'Triggers'-Tab of the Card-Properties
        /// </summary>
        public override TriggerSelectionOptions SelectionOptions
        {
            get
            {
                return TriggerSelectionOptions.Selectable | TriggerSelectionOptions.SelectableForNotification;
            }
        }

        /// <summary>
        /// list of states (represented by STRING OF TRIGGERGROUPNAMES seperated with ; )
        /// </summary>
        public string[] Groups
        {
            get
            {
                // Empty entries are dropped, so an empty parameter gives an empty array and A;;B
                // gives A and B.
                return ((string)MalNode.ReadParameterValue("groupsList", string.Empty)).Split(new[] {';'}, System.StringSplitOptions.RemoveEmptyEntries);
            }
            set
            {
                string strGroupnames = string.Empty;
                // Null or empty input stores an empty string; {A, B} stores A;B.
                if (value != null && value.Length > 0)
                {
                    strGroupnames = value[0];
                    for (int i = 1; i < value.Length; i++)
                    {
                        strGroupnames += ";" + value[i];
                    }
                }
                MalNode.WriteParameterValue("groupsList", strGroupnames);
            }
        }

        public TriggerTypes ScriptTriggerType
        {
            get
            {
                TriggerTypes result;
                // TryParse also accepts the stored number, so a triggerType of 2 yields
                // leveltrigger.
                if (Enum.TryParse(TriggerType, false, out result))
                {
                    return result;
                }
                return TriggerTypes.unknown;
            }
        }

        /// <summary>
        /// the type of the trigger, stored as the number of the matching TriggerTypes value
        /// </summary>
        public string TriggerType
        {
            get { return MalNode.ReadParameterValue("triggerType", string.Empty).ToString(); }
            set
            {
                int typeValue = 0;
                TriggerTypes parsedType;
                // A name such as leveltrigger stores 2; a null or unparsable value stores 0, the
                // unknown type.
                if (Enum.TryParse(value, false, out parsedType))
                {
                    typeValue = (int)parsedType;
                }
                MalNode.SetParameter("triggerType", typeValue);
            }
        }

        #region private methods

        public override void CleanupBeforeUserDelete()
        {
            // Only links whose extension is a TriggerGroupTrigger are touched, and each loses this
            // node's name from its assigned groups.
            foreach (var link in GetTriggerList().Where(x => x.Extension is TriggerGroupTrigger))
            {
                ((LoggerObject)link.Extension).RemoveNameFromAssignedTriggerGroups(MalNode.Name);
            }
            base.CleanupBeforeUserDelete();
        }

        /// <summary>
        /// rebuilds the trigger links of this trigger
        /// </summary>
        public void UpdateTriggerLinks()
        {
            // Only Trigger links are removed before both link kinds are added, so
            // TriggerForStorage links get no prior removal here.
            CustomLinkManager.RemoveLinks(MalNode, CustomLinkType.Trigger);
            CustomLinkManager.AddLinks(MalNode, CustomLinkType.Trigger);
            CustomLinkManager.AddLinks(MalNode, CustomLinkType.TriggerForStorage);
        }

        

        #endregion

        public enum TriggerTypes
        {
            /// <summary>
            /// unknown must stay 0, the fallback of both the setter and ScriptTriggerType; simple
            /// is 1 and triggergroup is 3.
            /// </summary>
            unknown = 0,
            simple,
            leveltrigger,
            triggergroup
        }
    }
}
