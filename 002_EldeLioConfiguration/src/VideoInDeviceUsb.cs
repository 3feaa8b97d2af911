/*
 * Declares VideoInDeviceUsb, a VideoInDevice with no members of its own; VideoInSignal export
 * tests for it.
 */
namespace EldeLio
{
    public class VideoInDeviceUsb : VideoInDevice
    {
    }
}
