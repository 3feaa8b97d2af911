/*
 * Declares ConnectorUsb, a LoggerObject subclass that adds no members of its own.
 */
namespace EldeLio
{
    public class ConnectorUsb : LoggerObject
    {
    }
}
