namespace EldeLio
{
  /// <summary>
  /// Adds no members. All of its behaviour comes from LoggerObject.
  /// </summary>
  public class TriggerGroups : LoggerObject
  {
  }
}
