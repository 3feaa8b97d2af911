// Stand-in for the IPEmotion host's importer object model (CALVETIX.Acquisition.Model): GMLAN, with the members the plug-in uses.

namespace CALVETIX.Acquisition.Model
{
    public interface IGmLanSignal
    {
    }

    public interface IGmLanExSignal
    {
    }

    public interface IGmLanProtocol : IProtocol
    {
    }

    public interface ITransmissionClass : IParamObject
    {
    }

    public interface ITransmissionClassList : IGenericParamObjectCollection<ITransmissionClass>
    {
    }
}
