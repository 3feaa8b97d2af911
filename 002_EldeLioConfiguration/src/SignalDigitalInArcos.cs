/*
 * Digital input that also implements ISupportSubConfig, with inherited behaviour unchanged.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class SignalDigitalInArcos : SignalDigitalIn, ISupportSubConfig
    {
    }
}
