/*
 * Lets a trigger link export only when the base allows it and both the link and its node are
 * active.
 */
namespace EldeLio
{
    public abstract class TriggerLink : MalNodeLink
    {
        public abstract bool TriggerLinkActive { get; set; }

        public override bool CanExport()
        {
            if (!base.CanExport()) return false;

            return TriggerLinkActive && MalNode.Active;
        }
    }
}
