// Stand-in for the IPEmotion host's importer object model (CALVETIX.Acquisition.Model): the factory of the importer objects, with the members the plug-in uses.

namespace CALVETIX.Acquisition.Model
{
    public interface IAcquisitionFactory
    {
    }

    public interface IAcquisitionFactoryImporter
    {
    }
}
