// Stand-in for the IPEmotion host's MAL API (CALVETIX.IPEmotion.Acquisition.MalApi): the members the plug-in uses.
namespace CALVETIX.IPEmotion.Acquisition.MalApi
{
    /// <summary>The root node of a project (one acquisition system).</summary>
    public interface IMalSystem : IMalNode
    {
        void ExportSystem(string fileName, bool overwrite, bool interactive);
    }

    /// <summary>The node of the configuration (the plug-in's datalogger configuration) the system belongs to.</summary>
    public interface IMalConfiguration : IMalNode
    {
    }

    /// <summary>Description of the host/plug-in environment of a node.</summary>
    public interface IMalDescription
    {
        string Culture { get; }
    }
}
