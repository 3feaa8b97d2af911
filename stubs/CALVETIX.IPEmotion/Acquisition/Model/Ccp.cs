// Stand-in for the IPEmotion host's importer object model (CALVETIX.Acquisition.Model): CCP and the DAQ lists, with the members the plug-in uses.

namespace CALVETIX.Acquisition.Model
{
    public interface ICcpSignal
    {
    }

    public interface ICcpDaqList : IParamObject
    {
        double SampleInterval { get; }
    }

    public interface ICcpDaqListImporter : ICcpDaqList
    {
    }

    public interface ICcpCalibrationPage : IParamObject
    {
    }

    public interface ICcpProtocol : IProtocol
    {
    }

    public interface ISeedNKeyedProtocol
    {
    }

    public interface IDaqListImporter
    {
    }
}
