/*
 * A trigger that counts as an event trigger and is also selectable for notifications.
 */
namespace EldeLio
{
  public class TriggerDisplay : TriggerBase, IEventTrigger, ITrigger
  {
    public override TriggerSelectionOptions SelectionOptions => TriggerSelectionOptions.Selectable | TriggerSelectionOptions.SelectableForNotification;
  }
}
