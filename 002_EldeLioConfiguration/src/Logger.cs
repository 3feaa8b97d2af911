using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EldeLio.Configuration.HelperClasses;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    /// <summary>
    /// Extension of the system (root) node: the logger itself. It holds the logger's own settings and
    /// writes the datalog configuration (datalog.cfg) and sub-configurations from the project tree.
    /// </summary>
    public class Logger : TriggerConfigForSystem, ITriggerConfiguration
    {
        public Logger()
        {
            FormulaWorkspaceOwner = new FormulaWorkspaceOwner();
        }

        /// <summary>Raised before the host saves the project.</summary>
        public event EventHandler PreSaveEvent;

        /// <summary>Objects are referenced via their alias instead of their name (sub-configurations).</summary>
        public bool ReferenceViaAlias { get; set; }

        public bool ImportInProgress { get; set; }

        /// <summary>
        /// Set at construction and refreshed by every main export; a sub-configuration export
        /// leaves it unchanged.
        /// </summary>
        public DateTime ExportDateTime { get; private set; } = DateTime.Now;

        public FormulaWorkspaceOwner FormulaWorkspaceOwner { get; }

        #region host hooks

        /// <summary>Called by the host before it saves the project.</summary>
        public void PreSave()
        {
            PreSaveEvent?.Invoke(this, EventArgs.Empty);
        }

        public override void InitAfterUserCreate()
        {
            base.InitAfterUserCreate();
            InitAfterUserCreateForChildren();
        }

        /// <summary>
        /// The loaded project's active signals and triggers are the operands of its formulas; each formula is validated,
        /// so that it follows its operands when they are renamed.
        /// </summary>
        public override void InitAfterLoad()
        {
            base.InitAfterLoad();
            var nodes = GetAllChildNodesFlat(MalNode);
            // Operands are registered only when active and not under an inactive ancestor. This
            // must precede the validation below, so formulas resolve against the full set of
            // operands.
            nodes.Where(x => x.Extension is IFormulaOperand && x.Active && !IsAnyAncestorInactive(x)).ToList()
                .ForEach(x => SetVariable((IFormulaOperand)x.Extension, x.Name, x.Reference));
            // Only owners that actually hold a formula parameter are validated.
            nodes.Where(x => x.Extension is FormulaOwner owner && x.HasParameterValue(owner.FormulaHandler.FormulaParameterName)).ToList()
                .ForEach(x => ((FormulaOwner)x.Extension).FormulaHandler.ValidateFormula(false));
        }

        public override ConfigurationState CheckConfiguration()
        {
            // With | all three checks always run and their states combine.
            return base.CheckConfiguration() | CheckTriggerConfiguration() | Signal.CheckSignalUsage(MalNode.MalSystem);
        }

        #endregion

        #region formula workspace

        public void SetVariable(IFormulaOperand operand, string name, string reference)
        {
            FormulaWorkspaceOwner.SetVariable(operand, name, reference);
        }

        public void RemoveVariable(IFormulaOperand operand)
        {
            FormulaWorkspaceOwner.RemoveVariable(operand);
        }

        /// <summary>Validates the formulas that were invalid again, e.g. after an operand came in.</summary>
        public void ValidateInvalidFormulas(string reason)
        {
            FormulaWorkspaceOwner.ValidateInvalidFormulas();
        }

        #endregion

        #region export

        public void UpdateExportDateTime()
        {
            ExportDateTime = DateTime.Now;
        }

        /// <summary>
        /// All nodes of the project that go into the main configuration: every node not marked for a sub-configuration.
        /// </summary>
        public List<IMalNode> GetNodesForMainConfig()
        {
            return GetAllChildNodesFlat(MalNode, true).Where(x => !(x.Extension is LoggerObject o && o.IsLinkedToSubConfig)).ToList();
        }

        public string ExportMainConfig(string outputFile, List<IMalNode> nodes)
        {
            // An empty string means success; on failure the exception message is returned. The
            // file is closed before returning.
            try
            {
                using (var writer = new FileWriter(outputFile))
                {
                    DoMainConfigExport(new DatalogConfigurationWriter(writer), nodes);
                }
                return string.Empty;
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        public string ExportSubConfig(string outputFile, List<IMalNode> nodes, string keyId)
        {
            try
            {
                using (var writer = new FileWriter(outputFile))
                {
                    DoSubConfigExport(new DatalogConfigurationWriter(writer), nodes, keyId);
                }
                return string.Empty;
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// The host's "export configuration": the datalog container (.ccmc) with datalog.cfg, the tool configuration and
        /// the files they need; files of the container the project was opened from are used as the options prefer.
        /// </summary>
        public string ExportContainer(string containerFile)
        {
            var configuration = (DatalogConfiguration)MalNode.MalConfiguration.Extension;
            // Without a workspace file the reader is null, so the container is written from the
            // project alone.
            var reader = string.IsNullOrEmpty(configuration.WorkspaceFileName) ? null : GetDataLogContainerReader(configuration.WorkspaceFileName);
            return new CcmcWriter(MalNode, GetNodesForMainConfig(), reader).ExportConfiguration(containerFile);
        }

        public string ExportCertificates(string exportDirectory, List<IMalNode> nodes)
        {
            var certificates = nodes.Where(x => x.Extension is SecOcCertificates && x.Active).ToList();
            // Only active certificate nodes are exported, and their results are joined without
            // separators.
            return string.Concat(certificates.Select(x => SecOcCertificates.ExportCertificates(x, exportDirectory)));
        }

        /// <summary>
        /// Writes the main configuration: every section of datalog.cfg for the given nodes.
        /// </summary>
        public static void DoMainConfigExport(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            // An empty node list writes nothing and does not update the export time. The logger is
            // taken from the first node's system.
            if (nodes.Count == 0)
            {
                return;
            }
            var logger = (Logger)((IMalNode)nodes[0].MalSystem).Extension;
            // Refreshed before any section is written, once per main export.
            logger.UpdateExportDateTime();

            ConfigurationComment.DoExport(iw, nodes);

            // The main configuration always writes the settings tag. The sub-configuration uses
            // WriteSection, which leaves it out when empty.
            iw.WriteOpenTag("settings");
            logger.DoExport(iw);
            DoExportSettingsSections(iw, nodes);
            Mails.DoExportMessaging(iw, nodes);
            iw.WriteCloseTag("settings");

            // System includes are written twice: here with false, and again after the scripts with
            // true.
            Includes.DoExportSystemIncludes(iw, nodes, false);
            DoExportCalcdefines(iw, nodes);
            Signal.DoExportSignals(iw, nodes);
            DoExportMessagesToDatasets(iw, nodes);
            Displays.DoExportDisplays(iw, nodes);
        }

        /// <summary>
        /// Writes a sub-configuration: the sections of the given nodes only, as an include of the main configuration.
        /// </summary>
        public static void DoSubConfigExport(DatalogConfigurationWriter iw, List<IMalNode> nodes, string keyId)
        {
            if (nodes.Count == 0)
            {
                return;
            }

            // Omitted entirely when no settings section writes anything.
            WriteSection(iw, "settings", section => DoExportSettingsSections(section, nodes));

            Includes.DoExportSystemIncludes(iw, nodes, false);
            DoExportCalcdefines(iw, nodes);
            Signal.DoSubConfigExportSignals(iw, nodes);
            DoExportMessagesToDatasets(iw, nodes);
            DisplayPageBase.DoSubConfigExport(iw, nodes);
        }

        /// <summary>
        /// The sections from the messages to the dataset extensions, alike in the main and a sub-configuration.
        /// </summary>
        private static void DoExportMessagesToDatasets(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            Message.DoExportMessages(iw, nodes);
            Triggers.DoExportEvents(iw, nodes);
            Triggers.DoExportTriggers(iw, nodes);
            DoExportScripts(iw, nodes);
            Includes.DoExportSystemIncludes(iw, nodes, true);
            Datasets.DoExportDatasets(iw, nodes);
            Datasets.DoExportDatasetExtensions(iw, nodes);
        }

        /// <summary>
        /// The logger's own settings parameters, the first lines of the settings section.
        /// </summary>
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            iw.WriteParameter("systemname", MalNode.Name, DatalogParameterType.String);
            iw.WriteParameter("postruntime", MalNode.ReadParameterValue("postruntime", 0.0), DatalogParameterType.Seconds);
            // The reserve is a percentage with a default of 15, and the writer's type turns it
            // into a decimal.
            iw.WriteParameter("datapartitionreserve", MalNode.ReadParameterValue("datapartitionreserve", 15.0), DatalogParameterType.PercentToDecimal);
            iw.WriteParameter("shutdowndelay", MalNode.ReadParameterValue("shutdowndelay", 0.0), DatalogParameterType.Seconds);
            // The maximum shutdown time defaults to 300 seconds.
            iw.WriteParameter("maxshutdowntime", MalNode.ReadParameterValue("maxshutdowntime", 300.0), DatalogParameterType.Seconds);
            iw.WriteParameter("create_coredump_on_stacktrace", MalNode.ReadParameterValue("create_coredump_on_stacktrace", false), DatalogParameterType.Bool);
            return string.Empty;
        }

        private static void DoExportSettingsSections(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            Displays.ExportSettingsParameters(iw, nodes);
            ConnectorBus.DoExportCanLinFlexray(iw, nodes);
            ConnectorEth.DoExportEthernet(iw, nodes);
            ConnectorRs232Plp.DoExportRs232(iw, nodes);
            Videobox.DoExportSettings(iw, nodes);
            AudioInDevice.DoExportSettings(iw, nodes);
            Ups.DoExportSettings(iw, nodes);
            Drivebay.DoExportSettings(iw, nodes);
            ConnectorPpp.DoExportSettings(iw, nodes);
            Runstate.DoExportRunstate(iw, nodes);
            XcpSlave.DoExportXcpSlave(iw, nodes);

            // The tag is written only if some station exporter produced lines.
            WriteSection(iw, "signalengines", section =>
            {
                EcuProtocolCcp.DoExportStations(section, nodes);
                EcuProtocolXcp.DoExportStations(section, nodes);
                EcuProtocolKwpOnCan.DoExportStations(section, nodes);
                EcuProtocolUds.DoExportStations(section, nodes);
                EcuProtocolSomeIp.DoExportStations(section, nodes);
                EcuProtocolDlt.DoExportStations(section, nodes);
                EcuProtocolDltTcp.DoExportStations(section, nodes);
                EcuProtocolJ1939.DoExportStations(section, nodes);
            });

            DataTransfer.DoExportDataTransfer(iw, nodes);
        }

        /// <summary>
        /// The calctables of all formulas of the given nodes.
        /// </summary>
        private static void DoExportCalcdefines(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            // Only owners that can export contribute; with no calctables the calcdefines tag is
            // left out.
            var calctables = nodes.Where(x => x.Extension is FormulaOwner && ((LoggerObject)x.Extension).CanExport())
                .SelectMany(x => ((FormulaOwner)x.Extension).Calctables).ToList();
            if (calctables.Count == 0)
            {
                return;
            }
            iw.WriteOpenTag("calcdefines");
            foreach (var calctable in calctables)
            {
                iw.WriteOpenTag("calctable");
                iw.WriteParameter("name", calctable.Name, DatalogParameterType.StringWithoutInvComma);
                iw.WriteParameter("interpolate", calctable.Interpolate, DatalogParameterType.Bool);
                iw.WriteParameter("extrapolate", calctable.Extrapolate, DatalogParameterType.Bool);
                foreach (var tablepoint in calctable.Tablepoints)
                {
                    iw.WriteOpenTag("tablepoint");
                    iw.WriteParameter("x", tablepoint.X, DatalogParameterType.Double);
                    iw.WriteParameter("y", tablepoint.Y, DatalogParameterType.Double);
                    iw.WriteCloseTag("tablepoint");
                }
                iw.WriteCloseTag("calctable");
            }
            iw.WriteCloseTag("calcdefines");
        }

        private static void DoExportScripts(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            var scripts = nodes.Where(x => x.Extension is Script && ((Script)x.Extension).CanExport()).ToList();
            if (scripts.Count == 0)
            {
                return;
            }
            iw.WriteOpenTag("scripts");
            scripts.ForEach(x => ((Script)x.Extension).DoExport(iw));
            iw.WriteCloseTag("scripts");
        }

        /// <summary>
        /// Writes a section tag around what the content writes, and nothing when the content writes nothing.
        /// </summary>
        private static void WriteSection(DatalogConfigurationWriter iw, string tag, Action<DatalogConfigurationWriter> content)
        {
            // Content goes into a buffer first, because the tag must not appear when nothing is
            // written.
            var buffer = new SectionBuffer();
            content(new DatalogConfigurationWriter(buffer));
            if (buffer.Lines.Count == 0)
            {
                return;
            }
            iw.WriteOpenTag(tag);
            foreach (var line in buffer.Lines)
            {
                if (line.Item1 < 0)
                {
                    iw.WriteText(line.Item2);
                }
                else
                {
                    // Each buffered indent level adds two spaces: level 2 becomes four spaces,
                    // relative to the tag.
                    iw.WriteLine(new string(' ', 2 * line.Item1) + line.Item2);
                }
            }
            iw.WriteCloseTag(tag);
        }

        /// <summary>
        /// Keeps the lines of a section with their indent until it is known whether the section has content.
        /// </summary>
        private class SectionBuffer : IWriter
        {
            /// <summary>
            /// Item1 holds the indent level, or -1 for raw text from WriteText, which is copied
            /// without indenting.
            /// </summary>
            public List<Tuple<int, string>> Lines { get; } = new List<Tuple<int, string>>();

            public int Indent { get; set; }

            public void WriteText(string s) => Lines.Add(Tuple.Create(-1, s));

            public void WriteLine(string s) => Lines.Add(Tuple.Create(Indent, s));

            public void WriteLine(string format, object arg0) => WriteLine(string.Format(format, arg0));

            public void WriteLine(string format, object arg0, object arg1) => WriteLine(string.Format(format, arg0, arg1));

            public void WriteLine(string format, object arg0, object arg1, object arg2) => WriteLine(string.Format(format, arg0, arg1, arg2));
        }

        #endregion

        #region other services of the logger

        public DataLogContainerReader GetDataLogContainerReader(string fileName)
        {
            return ((DatalogConfiguration)MalNode.MalConfiguration.Extension).GetDataLogContainerReader(fileName);
        }

        /// <summary>
        /// The licences that the configured features need.
        /// </summary>
        public IEnumerable<string> GetConfiguredLicenses()
        {
            // Each active feature with all ancestors active can list several licences, separated
            // by comma or semicolon. They are trimmed, deduplicated and sorted. For example, "A,
            // B;A" gives A, B.
            return GetAllChildNodesFlat(MalNode, true)
                .Where(x => x.Active && !IsAnyAncestorInactive(x) && x.Extension is ILicensedFeature)
                .Select(x => ((ILicensedFeature)x.Extension).LicenceIdentifier)
                .Where(x => !string.IsNullOrEmpty(x))
                .SelectMany(x => x.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
                .Select(x => x.Trim())
                .Distinct()
                .OrderBy(x => x);
        }

        #endregion
    }
}
