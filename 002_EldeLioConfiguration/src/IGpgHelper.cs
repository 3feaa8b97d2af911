using CALVETIX.Shared.GpgWrapper;

namespace EldeLio
{
    /// <summary>
    /// Callers obtain Gpg instances through this factory rather than constructing them.
    /// </summary>
    public interface IGpgHelper
    {
        /// <summary>
        /// Creates a Gpg implementation.
        /// </summary>
        /// <returns>the created Gpg implementation</returns>
        Gpg CreateGpg();
    }
}
