// Stand-in for the IPEmotion host's importer object model (CALVETIX.Acquisition.Model): diagnostics (UDS, KWP on CAN), with the members the plug-in uses.

namespace CALVETIX.Acquisition.Model
{
    public interface IDiagnostic
    {
    }

    public interface IDiagnosticUnitContainer
    {
    }

    public interface IDiagnosticJob : IParamObject
    {
    }

    public interface IDiagnosticJobParameter : IParamObject
    {
    }

    public interface IDiagnosticJobSequence : IParamObject
    {
        bool Active { get; }
    }

    public interface IDiagnosticResponse
    {
    }

    public interface IDiagnosticPositiveResponse
    {
    }

    public interface IDiagnosticNegativeResponse
    {
    }

    public interface IDiagnosticResponseParameter
    {
    }

    public interface IDiagnosticStringParameter
    {
    }

    public interface IDiagnosticTroubleCode
    {
    }

    public interface IDtcDop
    {
    }

    public interface IDPIDList
    {
    }

    public interface IPIDList
    {
    }

    public interface IUdsSignal
    {
    }

    public interface IUdsProtocol : IProtocol
    {
    }

    public interface IUdsProtocolCanFd
    {
    }

    public interface IUdsProtocolEth
    {
    }

    public interface IKwpOnCanSignal
    {
    }

    public interface IKwpOnCanProtocol : IProtocol
    {
    }
}
