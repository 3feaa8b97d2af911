// Stand-in for the IPEmotion host's importer object model (CALVETIX.Acquisition.Model): J1939, with the members the plug-in uses.

namespace CALVETIX.Acquisition.Model
{
    public interface IJ1939Signal
    {
    }

    public interface IJ1939Message
    {
        void AddSignal(IJ1939Signal signal);
    }

    public interface IJ1939MessageImporter
    {
    }

    public interface IJ1939DiagnosticMessage
    {
    }

    public interface IJ1939DiagnosticMessageImporter
    {
    }

    public interface IJ1939SpnStatusSignal
    {
    }

    public interface IJ1939SpnStatusFMISignal
    {
    }

    public interface IJ1939SpnStatusOccuranceCountSignal
    {
    }

    public interface IJ1939Protocol
    {
    }
}
