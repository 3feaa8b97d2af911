// Stand-in for the IPEmotion host's importer object model (CALVETIX.Acquisition.Model): CAN messages, PDUs and the CAN message based protocols, with the members the plug-in uses.

namespace CALVETIX.Acquisition.Model
{
    public interface ICanDBSignal : ISignal
    {
    }

    public interface ICanMessage
    {
        void AddSignal(ICanDBSignal signal);
    }

    public interface ICanMessageImporter : ICanMessage
    {
    }

    public interface ICanMessageList
    {
    }

    public interface ICanMsgBasedProtocol : IProtocol
    {
    }

    public interface IFreeRunningProtocol
    {
    }

    public interface ILinProtocol
    {
    }

    public interface IPdu
    {
        void AddSignal(ISignal signal);
        void RemoveSignal(ISignal signal);
    }

    public interface IImportedPdu : IPdu
    {
    }
}
