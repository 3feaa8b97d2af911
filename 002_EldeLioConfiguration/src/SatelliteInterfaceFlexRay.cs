/*
 * Adds no members; naming, child setup and cleanup, and the duplicate-name check all come from
 * SatelliteInterfaceBase.
 */
namespace EldeLio
{
    public class SatelliteInterfaceFlexRay : SatelliteInterfaceBase
    { }
}
