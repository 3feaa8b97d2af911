/*
 * Abstract base for transfer connections that keeps TransferEvent targets in step with the
 * connections. On user creation it adds a Target named after the connection under each
 * TransferEvent. On user deletion it removes those targets and reassigns priorities. Its
 * notification handlers keep at most one sibling connection flagged as default and rebuild
 * TargetFileServerGroup nodes under TargetDefault nodes. Subclasses supply Type and the export,
 * and use the shared enums to turn stored byte parameters into names.
 */
using System;
using System.Linq;
using EldeLio.Configuration.HelperClasses;
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    /// <summary>
    /// Basisklasse für alle DataTransferTargetExtensions
    /// </summary>
    public abstract class DataTransferConnection : LoggerObject
    {
        /// <summary>
        /// Subclasses cast a stored byte to this enum and export its name, so member order fixes
        /// the values: 0 is once_an_hour, 5 is unlimited and 6 is interval. Reordering the members
        /// changes how saved values are read.
        /// </summary>
        protected enum MaxOccurrenceTypes
        {
            once_an_hour,
            once_a_day,
            once_a_week,
            once_a_month,
            once_a_year,
            unlimited,
            interval
        }

        /// <summary>
        /// Same as MaxOccurrenceTypes but with never inserted at 6, so interval is 7 here. The two
        /// enums cannot be swapped for each other.
        /// </summary>
        protected enum MaxDataTransferTypes
        {
            once_an_hour,
            once_a_day,
            once_a_week,
            once_a_month,
            once_a_year,
            unlimited,
            never,
            interval
        }

        /// <summary>
        /// Written into new Target nodes as TargetType and exported by DataTransfer as the default
        /// type.
        /// </summary>
        public abstract string Type { get; }

        public override void InitAfterUserCreate()
        {
            AddTargetToTransferEvents();
        }

        public override void CleanupBeforeUserDelete()
        {
            // Children are cleaned up before the targets referring to this connection are removed.
            CleanupBeforeUserDeleteForChildren();
            RemoveTargetFromTransferEvents();
        }

        public bool UseAsDefault => (bool)MalNode.GetParameter("default");

        /// <summary>
        /// Find Datatransfer/TransferEvents node and add 'Target' node for 'TransferEvent' nodes.
        /// </summary>
        private void AddTargetToTransferEvents()
        {
            // Only the first DataTransfer and TransferEvents direct children are searched. If
            // either is missing there is nothing to update.
            var dataTransfer = MalNode.MalSystem.GetFirstChildOfType("DataTransfer", false);
            if (dataTransfer == null) return;
            var transferEvents = dataTransfer.GetFirstChildOfType("TransferEvents", false);
            if (transferEvents == null) return;
            foreach (IMalNode node in transferEvents.ChildMalNodeList)
            {
                var transferEvent = node.Extension as TransferEvent;
                if (transferEvent != null)
                {
                    // Returns null when a Target with this connection's name already exists, so
                    // repeated calls add no duplicates. A new target copies the connection's
                    // active state and Type.
                    var newnode = transferEvent.AddComponentIfNameUnique("Target", MalNode.Name);
                    if (newnode != null)
                    {
                        newnode.Active = MalNode.Active;
                        ((Target)newnode.Extension).TargetType = Type;
                    }
                }
            }
        }

        /// <summary>
        /// Find Datatransfer/TransferEvents node and remove 'Target' node for 'TransferEvent' nodes.
        /// </summary>
        private void RemoveTargetFromTransferEvents()
        {
            var dataTransfer = MalNode.MalSystem.GetFirstChildOfType("DataTransfer", false);
            if (dataTransfer == null) return;
            var transferEvents = dataTransfer.GetFirstChildOfType("TransferEvents", false);
            if (transferEvents == null) return;
            foreach (IMalNode node in transferEvents.ChildMalNodeList)
            {
                if (node.Extension is TransferEvent)
                {
                    // The target is matched only by the connection's name among all children of
                    // the event.
                    var target = node.ChildMalNodeList.Find(x => x.Name == MalNode.Name);
                    if (target != null) node.RemoveComponent(target, false);
                }
            }

            // Target priorities are reassigned over the TransferEvents list after the removals.
            Helper.SetPriorities(transferEvents.ChildMalNodeList);
        }

        /// <summary>
        /// Exact type comparison, so a class derived from DataTransferConnectionWlan would not
        /// count.
        /// </summary>
        public bool IsWlan => GetType() == typeof(DataTransferConnectionWlan);

        /// <summary>
        /// Whatever newValue is, every other sibling still flagged as default is reset, which keeps
        /// at most one default per parent.
        /// </summary>
        public void NotificationParameterDefault(bool newValue)
        {
            // Reset other connection definition default flags
            foreach (IMalNode connection in MalNode.ParentMalNode.ChildMalNodeList)
                if (connection.Extension != this && (bool)connection.GetParameter("default"))
                    connection.WriteParameterValue(
                        "default", 
                        false);

            // DataTransfer node
            var dataTransferNode = MalNode.GetAncestorOfType("DataTransfer");
            // Each TargetDefault anywhere under DataTransfer loses its TargetFileServerGroup. It
            // gets a new one only when this connection became default and has a FileServerNode
            // descendant. For example, making a LAN connection with file servers the default
            // recreates the group; clearing the flag leaves none.
            if (dataTransferNode != null)
            {
                // TargetDefaults are being monitored (folder Targets -> Target type FILESERVERxx -> TargetDefault -> FileServerGroup) and
                // created/deleted accordingly
                foreach (var targetDefault in dataTransferNode.GetChildListOfType("TargetDefault", true))
                {
                    var fileServerGroup = targetDefault.ChildMalNodeList.Find(x => x.TypeName == "TargetFileServerGroup");
                    if (fileServerGroup != null)
                        targetDefault.RemoveComponent(fileServerGroup, false);
                    if (newValue)
                        if (MalNode.GetFirstChildOfType("FileServerNode", true) != null)
                            targetDefault.AddComponent("TargetFileServerGroup");
                }
            }

            // Whether any sibling is still default is computed after the reset loop and passed on
            // to enable or disable target defaults.
            TransferEvent.ActivateTargetDefault(MalNode.MalSystem, 
                MalNode.ParentMalNode.ChildMalNodeList.Any(x => (bool)x.GetParameter("default")));
        }

        /// <summary>
        /// Any change of the connection's active state is forwarded so TransferEvent can update the
        /// matching targets.
        /// </summary>
        public void NotificationPropertyActive(bool newValue)
        {
            TransferEvent.ActivateTargets(MalNode);
        }
    }
}
