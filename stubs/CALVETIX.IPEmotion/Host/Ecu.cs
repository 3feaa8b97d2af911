// Host stand-in: the ECU node kinds (typed properties backed by the node parameter of the same name).
using System;
using System.Collections.Generic;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace CALVETIX.IPEmotion.Host
{
    public class MalEcuConfiguration : MalNode, IMalEcuConfiguration
    {
    }

    public class MalEcu : MalNode, IMalEcu
    {
        public string A2LFile => Get(nameof(A2LFile), string.Empty);
        public string SourcePath { get => Get(nameof(SourcePath), string.Empty); set => Set(nameof(SourcePath), value); }
        public string Epk => Get(nameof(Epk), string.Empty);
        public uint EpkAddress => Get(nameof(EpkAddress), 0u);

        public event EventHandler<ImportPreparingEventArgs> ImportPreparing;
    }

    public class MalDiagnosticJob : MalNode, IMalDiagnosticJob
    {
        public int JobIdent => Get(nameof(JobIdent), 0);
        public List<IMalDiagnosticJobParameter> DiagnosticJobParameterList { get; } = new List<IMalDiagnosticJobParameter>();
    }
}
