/*
 * Builds and maintains the target children of a transfer event node in the configuration tree. On
 * creation it adds a fallback TargetDefault, a TargetInteractive and one Target for each data
 * transfer connection found under the system's DataTransfer/Targets nodes. After a config file is
 * loaded, PatchAfterLoad rewrites or adjusts those children depending on the file's version, and
 * CheckTargets raises warnings about which targets are active and used for transfer. The static
 * helpers walk from the system node through DataTransfer, TransferEvents and TransferEvent nodes
 * to reach the targets of every transfer event, so connection and display changes elsewhere can
 * switch them. A Target is tied to its connection only by an equal name.
 */
using EldeLio.Configuration;
using EldeLio.Configuration.HelperClasses;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System.Collections.Generic;
using System.Linq;

namespace EldeLio
{

    /// <summary>
    /// Configuration of the data transfer. This is doen in the software that is used on site.
    /// </summary>
    public class TransferEvent : TriggerConfigWithSingleTrigger, IPatchAfterLoad
    {
        /// <summary>
        /// Passes null for both the trigger name and the description, leaving only the selectable
        /// option set.
        /// </summary>
        protected TransferEvent()
            : base(
            null,
            null,
            TriggerSelectionOptions.Selectable)
        { }

        protected TransferEvent(string paramTriggerName, string triggerDescription)
            : base(paramTriggerName, triggerDescription, TriggerSelectionOptions.Selectable)
        { }

        #region init

        /// <summary>
        /// This function is called after the object was createted and configured in the software.
        /// </summary>
        public override void InitAfterUserCreate()
        {
            // Children are initialised first, then the targets are added, and priorities are
            // assigned last so the targets just added are among the children the helper sees.
            InitAfterUserCreateForChildren();
            AddTargets();
            Helper.SetPriorityForChildren(MalNode);
        }

        #endregion init

        #region patching

        /// <summary>
        /// This property is true after the patching process has finished or if no patch was necessary.
        /// </summary>
        public bool PatchingDone { get; private set; }

        /// <summary>
        /// This function is called after the content of the nodes were overwritten with the values from the config file.
        /// </summary>
        /// <remarks>
        /// This function can be used to apply changes which became effective between different versions.
        /// </remarks>
        /// <param name="major">Major version to patch from</param>
        /// <param name="minor">Minor version to patch from</param>
        /// <param name="revision">Revision version to patch from</param>
        public void PatchAfterLoad(int major, int minor, int revision)
        {
            // Files older than major 16 hold target children of older type ids; each is replaced
            // by a new component of the matching type that carries over its settings, and children
            // with other type ids are left untouched.
            if (major < 16)
            {
                // ToList takes a snapshot, because the loop adds and removes children of this same
                // node while it runs.
                foreach (var oldTarget in MalNode.ChildMalNodeList.ToList())
                {
                    string newTargetType;
                    bool visible;
                    switch (oldTarget.TypeId)
                    {
                        // Update "TargetInteractive" component:
                        case "31434145-0022-0009-3143-414520202020":
                            newTargetType = "TargetInteractive";
                            // The interactive target becomes visible only if some Displays child
                            // of the system has at least one DisplayBase child; the old node's own
                            // Visible flag is ignored here.
                            visible = ((IMalNode)MalNode.MalSystem).ChildMalNodeList
                                .Where(x => x.Extension is Displays)
                                .SelectMany(displays => displays.ChildMalNodeList)
                                .Count(x => x.Extension is DisplayBase) > 0;
                            break;
                        // Update "TargetDefault" component:
                        case "31434145-0022-000A-3143-414520202020":
                            newTargetType = "TargetDefault";
                            visible = oldTarget.Visible;
                            break;
                        // Update "Target" component:
                        case "31434145-0022-0006-3143-414520202020":
                            newTargetType = "Target";
                            visible = oldTarget.Visible;
                            break;
                        default:
                            // Continue moves on to the next child, so unknown types are neither
                            // copied nor removed.
                            continue;
                    }

                    // Create the new target component as child:
                    var newTarget = MalNode.AddComponent(newTargetType);
                    newTarget.Active = oldTarget.Active;
                    newTarget.Visible = visible;

                    newTarget.Name = oldTarget.Name;
                    newTarget.Comment = oldTarget.Comment;
                    // The casts expect the stored values to be a bool and a string; the defaults
                    // false and an empty string apply when the parameter is missing.
                    newTarget.SetParameter("override", (bool)oldTarget.ReadParameterValue("override", false));
                    newTarget.SetParameter("TargetType", (string)oldTarget.ReadParameterValue("TargetType", string.Empty));
                    // Starts from the old Active flag, which stays the result when the stored
                    // parameter is not read or is missing.
                    var useForTransfer = oldTarget.Active;
                    // For x.10.0 and x.10.1 the stored useForTransfer is not read and Active is
                    // used. For example, 15.10.1 keeps Active, 15.10.2 reads the parameter and
                    // 15.14.0 reads it too.
                    if(minor != 10 || revision >= 2)
                    {
                        useForTransfer = (bool)oldTarget.ReadParameterValue("useForTransfer", useForTransfer);
                    }

                    newTarget.SetParameter("useForTransfer", useForTransfer);
                    uint prio = 65533u;
                    try
                    {
                        // Unboxing to uint throws if the stored value has another type; the catch
                        // below then keeps the fallback assigned above.
                        prio = (uint)oldTarget.ReadParameterValue("priority", prio);
                    }
                    catch
                    {
                        // Ignore any error. The default value will be used in this case.
                    }
                    // The old child is removed only after all of its values have been read.
                    MalNode.RemoveComponent(oldTarget);
                    newTarget.SetParameter("priority", prio);
                }
            }
            // Files older than major 17 kept the nodialog flag on the nodes under
            // DataTransfer/Targets; each flag is copied to the first child of this node with the
            // same name, with true when the flag is missing. Old entries with no matching child
            // are ignored.
            if (major < 17)
            {
                // Copy old node 'Targets' to new node list 'Targets':
                var dataTransfer = ((IMalNode)MalNode.MalSystem).GetFirstChildOfType("DataTransfer", false);
                if (dataTransfer != null)
                {
                    var targets = dataTransfer.GetFirstChildOfType("Targets", false);
                    if (targets != null)
                    {
                        foreach (var oldOverride in targets.ChildMalNodeList)
                        {
                            bool nodialog = (bool)oldOverride.ReadParameterValue("nodialog", true);
                            foreach (var newOverride in MalNode.ChildMalNodeList)
                            {
                                if (newOverride.Name == oldOverride.Name)
                                {
                                    newOverride.SetParameter("nodialog", nodialog);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // Only these exact version ranges are patched, for example 17.10.0 matches while
            // 17.10.1 does not, and from major 18 only 18.2.0 matches.
            if ((major == 15 && minor == 10 && revision < 3) ||
                (major == 15 && minor == 14 && revision < 1) ||
                (major == 16 && minor == 10 && revision < 2) ||
                (major == 17 && minor == 10 && revision < 1) ||
                (major == 18 && minor == 2 && revision == 0))
            {
                // Copy the active value from the "DataTransferConnection" nodes to the "Target" nodes:
                var dataTransferConnectionsContainer = ((IMalNode)MalNode.MalSystem).GetFirstChildOfType("DataTransfer", false)
                    ?.GetFirstChildOfType("Targets", false);
                // Stays null when there is no DataTransfer/Targets node, and then no target is
                // changed.
                List<IMalNode> dataTransferConnections = null;
                if (dataTransferConnectionsContainer != null)
                {
                    dataTransferConnections = dataTransferConnectionsContainer.ChildMalNodeList.ToList();
                }

                IMalNode displaysDataNode = null;
                var displaysContainer = ((IMalNode)MalNode.MalSystem).GetFirstChildOfType("Displays", false);
                if (displaysContainer != null)
                {
                    // Only the first child of Displays is used; with no children it stays null.
                    displaysDataNode = displaysContainer.ChildMalNodeList.FirstOrDefault();
                }

                if (dataTransferConnections != null)
                {
                    foreach (var target in MalNode.ChildMalNodeList.ToList())
                    {
                        switch (target.TypeName)
                        {
                            // Update "TargetDefault" component:
                            case "TargetDefault":
                                // Activate target default only when a connection is defined as default:
                                target.Active = dataTransferConnections.Any(x => (bool)x.GetParameter("default"));
                                break;
                            // Update "TargetInteractive" component:
                            case "TargetInteractive":
                                // With no display node the interactive target is switched off,
                                // otherwise it follows that display's Active flag.
                                target.Active = displaysDataNode == null ? false : displaysDataNode.Active;
                                break;
                            case "Target":
                                // A Target is matched to its connection by name; without a match
                                // its Active flag is left as loaded.
                                var connection = dataTransferConnections.Find(x => x.Name == target.Name);
                                if (connection != null)
                                {
                                    target.Active = connection.Active;
                                }

                                break;
                            default:
                                continue;
                        }
                    }
                }
            }

            // Set at the end of every call, whichever patch branches ran.
            PatchingDone = true;
        }

        #endregion patching

        /// <summary>
        /// Combines the results of both warning checks with bitwise OR, so a state flag set by
        /// either one appears in the result.
        /// </summary>
        public ConfigurationState CheckTargets()
        {
            var bret = ConfigurationState.Ok;

            // Check that at least one target is active:
            var isAnyTargetActive = MalNode.ChildMalNodeList.Any(link => link.Active && ((Target)link.Extension).UseForTransfer);
            // The condition passed is true when no child is both active and marked for transfer.
            bret |= ManageWarningStatus(LoggerObject.UniqueStatusId.WarningAtLeastOneDataTransferConnectionMustBeUsed, EldeLio.Configuration.Properties.Resources.WarningAtLeastOneDataTransferConnectionMustBeUsed, isAnyTargetActive == false);

            // Check that all targets are active:
            var isAnyTargetInactive = MalNode.ChildMalNodeList.Any(link => link.Active == false && ((Target)link.Extension).UseForTransfer);
            // The condition passed is true when at least one child marked for transfer is
            // inactive; children not used for transfer never count.
            bret |= ManageWarningStatus(LoggerObject.UniqueStatusId.WarningTransferTargetInactive, EldeLio.Configuration.Properties.Resources.WarningTransferTargetInactive, isAnyTargetInactive);

            return bret;
        }

        public override ConfigurationState CheckConfiguration()
        {
            // The result is whatever CheckTargets returns, combined with Ok.
            return ConfigurationState.Ok | CheckTargets();
        }

        /// <summary>
        /// Builds the initial children of a newly created transfer event: one TargetDefault, one
        /// TargetInteractive and one Target for each connection found.
        /// </summary>
        private void AddTargets()
        {
            // Add the option targets 'TargetDefault' and 'TargetInteractive' for fall back and for cycle control:
            string[] typeNames = new string[]
            { "DataTransferConnectionWlan", "DataTransferConnectionLan", "DataTransferConnectionPpp", "DataTransferConnectionUsb" };
            // Collects connection nodes of the four listed types under every DataTransfer node's
            // Targets children; nodes of any other type get no Target.
            var connections = ((IMalNode)MalNode.MalSystem)
                .ChildMalNodeList.Where(systemChild => systemChild.Extension is DataTransfer)
                .SelectMany(x => x.ChildMalNodeList).Where(x => x.Extension is Targets)
                .SelectMany(targets => targets.ChildMalNodeList).Where(target => typeNames.Contains(target.TypeName))
                .ToList();
            // Build in target for 'TargetDefault':
            var defaultTarget = MalNode.AddComponent("TargetDefault");
            // Only the first connection with UseAsDefault set counts; the default target is active
            // exactly when such a connection exists.
            var defaultDataTransferConnection = connections.Find(x => x.Extension is DataTransferConnection && ((DataTransferConnection)x.Extension).UseAsDefault);
            if (defaultDataTransferConnection != null)
            {
                defaultTarget.Active = true;
                // A file server group is added under the default target only if a FileServerNode
                // is found on that default connection.
                if (defaultDataTransferConnection.GetFirstChildOfType("FileServerNode", true) != null)
                {
                    defaultTarget.AddComponent("TargetFileServerGroup");
                }
            }
            else
            {
                defaultTarget.Active = false;
            }

            // Build in target for 'TargetInteractive':
            var interactive = MalNode.AddComponent("TargetInteractive");
            if (interactive != null)
            {
                var displaysContainer = ((IMalNode)MalNode.MalSystem).GetFirstChildOfType("Displays", false);
                // When a display exists, the interactive target takes the first display's Active
                // flag and it and its children are shown.
                if (displaysContainer != null && displaysContainer.ChildMalNodeList.Count > 0)
                {
                    interactive.Active = displaysContainer.ChildMalNodeList[0].Active;
                    interactive.Visible = true;
                    foreach (var child in interactive.ChildMalNodeList)
                    {
                        child.Visible = true;
                    }
                }
                else
                {
                    // Without displays only the children are hidden; the interactive target keeps
                    // the Visible and Active values it was created with.
                    foreach (var child in interactive.ChildMalNodeList)
                    {
                        child.Visible = false;
                    }
                }
            }

            // Create a target for each dataTransferConnection:
            foreach (var connection in connections)
            {
                // A null result or a node without a Target extension leaves that connection
                // without a set up target.
                var target = AddComponentIfNameUnique("Target", connection.Name);
                if (target != null && target.Extension is Target && connection.Extension is DataTransferConnection)
                {
                    // The target copies the connection's Active flag and its Type, which
                    // CheckTargets and ActivateTargets rely on.
                    target.Active = connection.Active;
                    ((Target)target.Extension).TargetType = ((DataTransferConnection)connection.Extension).Type;
                    // Add the serve log file target as child to each 'Target':
                    if (connection.GetFirstChildOfType("FileServerNode", true) != null)
                    {
                        target.AddComponent("TargetFileServerGroup");
                    }
                }
            }
        }

        /// <summary>
        /// Copies the connection's Active flag onto every Target, in every transfer event, whose
        /// name equals the connection's name.
        /// </summary>
        public static void ActivateTargets(IMalNode connectionNode)
        {
            foreach (var target in ((IMalNode)connectionNode.MalSystem)
                .ChildMalNodeList.Where(x => x.Extension is DataTransfer)
                .SelectMany(dataTransfer => dataTransfer.ChildMalNodeList).Where(x => x.Extension is TransferEvents)// transferEvents
                .SelectMany(transferEvents => transferEvents.ChildMalNodeList).Where(x => x.Extension is TransferEvent)// transferEvent
                .SelectMany(transferEvent => transferEvent.ChildMalNodeList).Where(x => x.Extension is Target && x.Name == connectionNode.Name))
            {
                target.Active = connectionNode.Active;
            }
        }

        /// <summary>
        /// Sets Active and Visible together on every TargetInteractive in every transfer event,
        /// then shows or hides its children the same way.
        /// </summary>
        private static void SetVisibleStatusOfTargetInteractive(IMalNode systemNode, bool visible)
        {
            foreach (var target in systemNode.ChildMalNodeList.Where(x => x.Extension is DataTransfer) // dataTransfer
                .SelectMany(dataTransfer => dataTransfer.ChildMalNodeList).Where(x => x.Extension is TransferEvents) // transferEvents
                .SelectMany(transferEvents => transferEvents.ChildMalNodeList).Where(x => x.Extension is TransferEvent) // transferEvent
                .SelectMany(transferEvent => transferEvent.ChildMalNodeList).Where(x => x.Extension is Target && x.TypeName == "TargetInteractive"))
            {
                target.Active = visible;
                target.Visible = visible;
                // Priorities of the parent transfer event's children are set again each time an
                // interactive target changes.
                Helper.SetPriorityForChildren(target.ParentMalNode);
                foreach (var node in target.ChildMalNodeList)
                {
                    node.Visible = visible;
                }
            }
        }

        /// <summary>
        /// Both public wrappers change Active as well as Visible, because the shared helper sets
        /// them together.
        /// </summary>
        public static void ShowTargetInteractive(IMalNode systemNode)
        {
            SetVisibleStatusOfTargetInteractive(systemNode, true);
        }

        public static void HideTargetInteractive(IMalNode systemNode)
        {
            SetVisibleStatusOfTargetInteractive(systemNode, false);
        }

        /// <summary>
        /// Changes only Active on every TargetInteractive and leaves visibility unchanged.
        /// </summary>
        public static void ActivateTargetInteractive(IMalSystem systemNode, bool active)
        {
            foreach (var target in ((IMalNode)systemNode).ChildMalNodeList.Where(x => x.Extension is DataTransfer)// dataTransfer
                .SelectMany(dataTransfer => dataTransfer.ChildMalNodeList).Where(x => x.Extension is TransferEvents)// transferEvents
                .SelectMany(transferEvents => transferEvents.ChildMalNodeList).Where(x => x.Extension is TransferEvent)// transferEvent
                .SelectMany(transferEvent => transferEvent.ChildMalNodeList).Where(x => x.Extension is Target && x.TypeName == "TargetInteractive"))
            {
                target.Active = active;
            }
        }

        /// <summary>
        /// Changes only Active on every TargetDefault in every transfer event of the system.
        /// </summary>
        public static void ActivateTargetDefault(IMalSystem systemNode, bool active)
        {
            foreach (var target in ((IMalNode)systemNode).ChildMalNodeList.Where(x => x.Extension is DataTransfer) // dataTransfer
                .SelectMany(dataTransfer => dataTransfer.ChildMalNodeList).Where(x => x.Extension is TransferEvents) // transferEvents
                .SelectMany(transferEvents => transferEvents.ChildMalNodeList).Where(x => x.Extension is TransferEvent) // transferEvent
                .SelectMany(transferEvent => transferEvent.ChildMalNodeList).Where(x => x.Extension is Target && x.TypeName == "TargetDefault"))
            {
                target.Active = active;
            }
        }
    }
}
