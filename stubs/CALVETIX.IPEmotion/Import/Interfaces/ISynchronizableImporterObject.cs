// Stand-in for the IPEmotion host's importer interfaces (CALVETIX.Import.Interfaces): the importer object contract the plug-in's stubs implement.

namespace CALVETIX.Import.Interfaces
{
    public interface ISynchronizableImporterObject
    {
    }
}
