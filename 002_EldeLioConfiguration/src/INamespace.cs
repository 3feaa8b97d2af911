/*
 * Exposes a read-only namespace path string for implementing types.
 */
namespace EldeLio
{
    public interface INamespace
    {
        string NamespacePath { get; }
    }
}
