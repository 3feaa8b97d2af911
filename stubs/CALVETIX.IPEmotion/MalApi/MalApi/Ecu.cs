// Stand-in for the IPEmotion host's MAL API (CALVETIX.IPEmotion.Acquisition.MalApi): the members the plug-in uses.
using System;
using System.Collections.Generic;

namespace CALVETIX.IPEmotion.Acquisition.MalApi
{
    /// <summary>The container of the ECUs of a connector.</summary>
    public interface IMalEcuConfiguration : IMalNode
    {
    }

    /// <summary>An ECU described by an A2L file.</summary>
    public interface IMalEcu : IMalNode
    {
        string A2LFile { get; }
        string SourcePath { get; set; }
        string Epk { get; }
        uint EpkAddress { get; }

        /// <summary>Raised before the ECU description is (re)imported.</summary>
        event EventHandler<ImportPreparingEventArgs> ImportPreparing;
    }

    public interface IMalDiagnosticJob : IMalNode
    {
        int JobIdent { get; }
        List<IMalDiagnosticJobParameter> DiagnosticJobParameterList { get; }
    }

    public interface IMalDiagnosticJobParameter
    {
        byte[] Value { get; }
    }
}
