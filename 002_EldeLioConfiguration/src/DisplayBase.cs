/*
 * Handles the lifecycle and export of a display node. Creating one shows the interactive transfer
 * target, initialises the children and, if the auto-add parameter is set, fills the first display
 * page with eligible signals. Deleting one hides the target again. DoExport writes a display
 * element holding the settings and the matching page, and delegates to the page's sub-config
 * export when the given nodes contain no display.
 */
using System;
using System.Collections.Generic;
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class DisplayBase : LoggerObject
    {
        public override void InitAfterUserCreate()
        {
            TransferEvent.ShowTargetInteractive(MalNode.MalSystem);
            InitAfterUserCreateForChildren();

            if (AutoAddSignalsToDisplay)
                AddAllEligibleSignals();
        }

        public override void CleanupBeforeUserDelete()
        {
            TransferEvent.HideTargetInteractive(MalNode.MalSystem);
            CleanupBeforeUserDeleteForChildren();
        }

        /// <summary>
        /// A missing parameter reads as false.
        /// </summary>
        public bool AutoAddSignalsToDisplay => (bool)MalNode.ReadParameterValue("autoAddSignalsToDisplay", false);

        /// <summary>
        /// Uses the first child whose extension is a DisplayPageBase. Without such a child, nothing
        /// happens.
        /// </summary>
        private void AddAllEligibleSignals()
        {
            var displayPage = MalNode.ChildMalNodeList.Find(x => x.Extension is DisplayPageBase);
            if (displayPage != null)
                ((DisplayPageBase)displayPage.Extension).AddAllEligibleSignals();
        }

        /// <summary>
        /// Only switching the setting on adds signals. Switching it off leaves the page as it is.
        /// </summary>
        public void NotificationParameterAutoAddSignalsToDisplay(bool newValue)
        {
            if (newValue)
                AddAllEligibleSignals();
        }

        public void NotificationPropertyActive(bool newValue)
        {
            TransferEvent.ActivateTargetInteractive(MalNode.MalSystem, newValue);
        }
        /// <summary>
        /// Whether this display exports is decided by its parent, whose extension is cast to
        /// Displays.
        /// </summary>
        public override bool CanExport()
        {
            return ((Displays)MalNode.ParentExtension).CanExport();
        }

        public virtual void DoExportSettings(DatalogConfigurationWriter iw) { }

        public static void DoExport(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            if (nodes == null || nodes.Count == 0)
                return;

            var displayNode = nodes.Find(x => x.Extension is DisplayBase);
            if (displayNode != null)
            {
                var di = displayNode.Extension as DisplayBase;
                if (di == null)
                {
                    return; // should never happen, type check took place 3 lines ago
                }
                if (!di.CanExport())
                    return;

                displayNode.SetCurrentOperation(Resources.CurrentOperationExportingDisplay);

                iw.WriteOpenTag("display");
                iw.WriteParameter("name", displayNode.Name, DatalogParameterType.String);

                di.DoExportSettings(iw);

                // The page is looked up among the passed nodes and must be a direct child of the
                // display node.
                var displayPageNode = nodes.Find(x => x.Extension is DisplayPageBase && x.ParentMalNode == displayNode);
                DisplayPageBase.DoExport(iw, displayPageNode, nodes);

                iw.WriteCloseTag("display");
            }
            else
            {
                // No display node was passed, so only the page content is exported, without a
                // display element around it.
                DisplayPageBase.DoSubConfigExport(iw, nodes);
            }
        }
    }
}
