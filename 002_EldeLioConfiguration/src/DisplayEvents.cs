/*
 * Two logger objects for display events: the container passes create and delete hooks on to its
 * children, and each event switches the Active flag of the first TriggerDisplay node in its
 * trigger list, on after creation and off before deletion.
 */
using CALVETIX;

namespace EldeLio
{
    /// <summary class="UE">
    /// UE
    /// </summary>
    public class DisplayEvents : LoggerObject
    {
        #region Methods

        public override void InitAfterUserCreate()
        {
            InitAfterUserCreateForChildren();
        }

        public override void CleanupBeforeUserDelete()
        {
            CleanupBeforeUserDeleteForChildren();
        }

        #endregion
    }

    /// <summary class="UE">
    /// UE
    /// </summary>
    public class DisplayEvent : LoggerObject
    {
        #region Methods

        private CALVETIX.IPEmotion.Acquisition.MalApi.IMalNode GetTriggerDisplay()
        {
            // Matched by type name; returns null when the trigger list has no such node, and both
            // hooks then do nothing.
            return GetTriggerList().Find(x => x.TypeName == "TriggerDisplay");
        }

        public override void InitAfterUserCreate()
        {
            var display = GetTriggerDisplay();
            if (display != null)
            {
                display.Active = true;
            }
        }

        public override void CleanupBeforeUserDelete()
        {
            var display = GetTriggerDisplay();
            if (display != null)
            {
                display.Active = false;
            }
        }

        #endregion
    }
}
