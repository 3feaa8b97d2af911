// Stand-in for the IPEmotion host's importer object model (CALVETIX.Acquisition.Model): signal scalings, with the members the plug-in uses.

namespace CALVETIX.Acquisition.Model
{
    public interface IScaling
    {
    }

    public interface IFactorOffsetScaling : IScaling
    {
    }

    public interface IVTabScaling
    {
    }

    public interface IVTabScalingImporter : IVTabScaling
    {
    }

    public interface IVTabRangeEntry
    {
        string DisplayText { get; }
        double SensorMin { get; }
        double SensorMax { get; }
    }

    public interface ICompuTabScaling
    {
    }
}
