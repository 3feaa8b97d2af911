// Stand-in for the IPEmotion host's importer object model (CALVETIX.Acquisition.Model): FlexRay, with the members the plug-in uses.

namespace CALVETIX.Acquisition.Model
{
    public interface IFlexRaySignal
    {
    }

    public interface IFlexRaySignalMultiCycle
    {
    }

    public interface IFlexRayFrame
    {
        void AddSignal(IFlexRaySignal signal);
    }

    public interface IFlexRayFrameImporter : IFlexRayFrame
    {
    }

    public interface IFlexRayProtocol : IProtocol
    {
    }
}
