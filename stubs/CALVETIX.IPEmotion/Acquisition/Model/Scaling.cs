// Stand-in for the IPEmotion host's importer object model (CALVETIX.Acquisition.Model): signal scalings, with the members the plug-in uses.

namespace CALVETIX.Acquisition.Model
{
    public interface IScaling
    {
    }

    public interface IFactorOffsetScaling : IScaling
    {
    }

    public interface IVTabScaling : IScaling
    {
    }

    public interface IVTabScalingImporter : IVTabScaling
    {
    }

    public interface IVTabRangeEntry
    {
        string DisplayText { get; set; }
        double SensorMin { get; set; }
        double SensorMax { get; set; }
    }

    public interface ICompuTabScaling : IScaling
    {
    }
}
