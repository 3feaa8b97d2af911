// Stand-in for the IPEmotion host's importer object model (CALVETIX.Acquisition.Model): the Ethernet based protocols (SOME/IP, PDU over IP), with the members the plug-in uses.

namespace CALVETIX.Acquisition.Model
{
    public interface IEthernetBasedProtocol : IProtocol
    {
    }

    public interface ISomeIpSignal
    {
    }

    public interface ISomeIpMessage
    {
        void AddSignal(ISomeIpSignal signal);
    }

    public interface ISomeIpMessageImporter : ISomeIpMessage
    {
    }

    public interface ISomeIpMessageDefinition
    {
    }

    public interface ISomeIpTransportLayer
    {
    }

    public interface ISomeIpProtocol
    {
    }

    public interface IPduSignal
    {
    }

    public interface IPduMessage
    {
        void AddSignal(IPduSignal signal);
    }

    public interface IPduMessageImporter : IPduMessage
    {
    }

    public interface IPduIpTransportLayer
    {
    }

    public interface IPduProtocol
    {
    }
}
