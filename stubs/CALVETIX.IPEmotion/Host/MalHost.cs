// Host stand-in: the user's actions on the project tree, with the plug-in hooks the host calls around them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace CALVETIX.IPEmotion.Host
{
    public static class MalHost
    {
        /// <summary>The node's own properties that the user edits (name, the tree's check box, comment); all else is a parameter.</summary>
        private static readonly string[] Properties = { "Name", "Active", "Comment" };

        /// <summary>Deletes the node unless a MalNodeDeletion handler cancels; calls CleanupBeforeUserDelete first.</summary>
        public static bool Delete(IMalNode node)
        {
            if (((MalNode)node).RaiseMalNodeDeletion())
            {
                return false;
            }
            MalPlugIn.CallHook(node, "CleanupBeforeUserDelete");
            node.ParentMalNode?.RemoveComponent(node, true);
            return true;
        }

        /// <summary>Renames the node (an edit of its Name) unless ValidationPropertyName refuses; returns the refusal or an empty string.</summary>
        public static string Rename(IMalNode node, string newName)
        {
            return SetParameter(node, "Name", newName);
        }

        /// <summary>
        /// Sets a property (Name, Active, Comment) or a parameter as the property grid does: the validation hooks may refuse
        /// (returns the refusal), then the value is stored and the notification hooks are called.
        /// </summary>
        public static string SetParameter(IMalNode node, string name, object value)
        {
            foreach (string validation in Hooks(node, name, true))
            {
                string error = (string)MalPlugIn.CallHook(node, validation, value);
                if (!string.IsNullOrEmpty(error))
                {
                    return error;
                }
            }
            switch (name)
            {
                case "Name": node.Name = (string)value; break;
                case "Active": node.Active = (bool)value; break;
                case "Comment": node.Comment = (string)value; break;
                default: node.SetParameter(name, value); break;
            }
            Hooks(node, name, false).ForEach(x => MalPlugIn.CallHook(node, x, value));
            return string.Empty;
        }

        /// <summary>
        /// The hooks around an edit: ValidationProperty&lt;Name&gt;, or NotificationProperty&lt;Name&gt; and ChangeNotification&lt;Name&gt;;
        /// for a parameter also Validation&lt;Name&gt; and ValidationParameter&lt;Name&gt;, or Notification&lt;Name&gt; and
        /// NotificationParameter&lt;Name&gt;; then the hooks named otherwise that the node description gives the name.
        /// </summary>
        public static List<string> Hooks(IMalNode node, string name, bool validation)
        {
            string hookName = char.ToUpper(name[0], CultureInfo.InvariantCulture) + name.Substring(1);
            var forms = validation ? new[] { "ValidationProperty" } : new[] { "NotificationProperty", "ChangeNotification" };
            if (!Properties.Contains(name))
            {
                forms = (validation ? new[] { "Validation", "ValidationParameter" } : new[] { "Notification", "NotificationParameter" }).Concat(forms).ToArray();
            }
            return forms.Select(x => x + hookName).Concat(((MalNode)node).PlugIn.Hooks(node.TypeName, validation ? "validation" : "notification", name)).ToList();
        }

        /// <summary>The type of the node's own property of that name; null for a parameter.</summary>
        public static Type PropertyType(string name)
        {
            return Properties.Contains(name) ? typeof(IMalNode).GetProperty(name).PropertyType : null;
        }
    }
}
