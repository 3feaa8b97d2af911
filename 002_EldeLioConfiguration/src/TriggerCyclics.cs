/*
 * Declares no members of its own, so all behavior comes from LoggerObject.
 */
namespace EldeLio
{
    public class TriggerCyclics : LoggerObject
    {
    }
}
