// Stand-in for the IPEmotion host's importer object model (CALVETIX.Acquisition.Model): ODTs and ODT entries, with the members the plug-in uses.

namespace CALVETIX.Acquisition.Model
{
    public interface IOdt : IParamObject
    {
    }

    public interface IOdtList
    {
    }

    public interface IOdtEntry : IParamObject
    {
    }

    public interface IOdtEntryList
    {
    }
}
