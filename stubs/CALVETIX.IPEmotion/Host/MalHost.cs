// Host stand-in: the user's actions on the project tree, with the plug-in hooks the host calls around them.
using System.Globalization;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace CALVETIX.IPEmotion.Host
{
    public static class MalHost
    {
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

        /// <summary>Renames the node unless ValidationPropertyName refuses; returns the refusal or an empty string.</summary>
        public static string Rename(IMalNode node, string newName)
        {
            string error = (string)MalPlugIn.CallHook(node, "ValidationPropertyName", newName);
            if (!string.IsNullOrEmpty(error))
            {
                return error;
            }
            node.Name = newName;
            MalPlugIn.CallHook(node, "NotificationPropertyName", newName);
            return string.Empty;
        }

        /// <summary>
        /// Sets a parameter as the property grid does: Validation&lt;Name&gt; / ValidationParameter&lt;Name&gt; may refuse
        /// (returns the refusal), then the value is stored and Notification&lt;Name&gt; / NotificationParameter&lt;Name&gt; are called.
        /// </summary>
        public static string SetParameter(IMalNode node, string name, object value)
        {
            string hookName = char.ToUpper(name[0], CultureInfo.InvariantCulture) + name.Substring(1);
            foreach (string validation in new[] { "Validation" + hookName, "ValidationParameter" + hookName })
            {
                string error = (string)MalPlugIn.CallHook(node, validation, value);
                if (!string.IsNullOrEmpty(error))
                {
                    return error;
                }
            }
            node.SetParameter(name, value);
            MalPlugIn.CallHook(node, "Notification" + hookName, value);
            MalPlugIn.CallHook(node, "NotificationParameter" + hookName, value);
            return string.Empty;
        }
    }
}
