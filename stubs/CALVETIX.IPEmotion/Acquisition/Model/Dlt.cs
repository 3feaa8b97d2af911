// Stand-in for the IPEmotion host's importer object model (CALVETIX.Acquisition.Model): DLT, with the members the plug-in uses.

namespace CALVETIX.Acquisition.Model
{
    public interface IDltMessage : IParamObject
    {
    }

    public interface IDltSignal
    {
    }

    public interface IDltSignalSizeDefinition : IVariableSizedSignalDefinition
    {
        int BitCount { get; }
    }

    public interface IDltSignalSizeDefinitions
    {
    }

    public interface IDltProtocolEthernet : IProtocol
    {
    }

    public interface IDltProtocolTcp
    {
    }

    public interface IDltProtocolUdp
    {
    }
}
