// Stand-in for the IPEmotion host's importer object model (CALVETIX.Acquisition.Model): ECUs, protocols and bus connectors, with the members the plug-in uses.

namespace CALVETIX.Acquisition.Model
{
    public interface IEcu : IParamObject
    {
    }

    public interface IEcuList
    {
    }

    public interface IProtocol
    {
    }

    public interface IBusConnectorImporter
    {
    }

    public interface IFlexRayConnectorImporter
    {
    }
}
