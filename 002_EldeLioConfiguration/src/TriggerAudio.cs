/*
 * Audio trigger type, offered both in ordinary trigger selection and for notifications through
 * combined flags.
 */
namespace EldeLio
    {
    public class TriggerAudio  : TriggerBase, IEventTrigger
    {
    public override TriggerSelectionOptions SelectionOptions { get => TriggerSelectionOptions.Selectable | TriggerSelectionOptions.SelectableForNotification; }

    }
}
