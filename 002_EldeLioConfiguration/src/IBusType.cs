/*
 * Exposes a read-only bus type name for implementing types.
 */
namespace EldeLio
{
    public interface IBusType
    {
        string BusType { get; }
    }
}
