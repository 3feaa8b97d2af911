/*
 * Configures a diagnostic trace under a dataset file format. Its child nodes are links to
 * diagnostic job sequences, and export turns each traced link target into a "udsjob" element
 * inside a "diag" element. As a custom link container it offers all job nodes of the system as
 * link targets, adds links on user creation and resyncs them after load. CheckConfiguration warns
 * when no active traced job exists or when a traced link node is inactive. Export runs DoExport,
 * then DoExportJobs, then DoExportJob per job; each job writes its settings, then one service per
 * diagnostic job child, then its station.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System.Collections.Generic;
using System.Linq;

namespace EldeLio
{
    public class ProtocolDiagnosticTrace : LoggerObject, ICustomLinkContainer
    {
        /// <summary>
        /// These values match the stored uint "execmode" parameter, and the lower-cased name is
        /// exported, so OnceOnTrigger becomes "onceontrigger".
        /// </summary>
        private enum ExecModes
        {
            Periodic = 0,
            OnceOnTrigger = 1,
            Once = 2,
        }

        /// <summary>
        /// Read from the byte parameter "onfailure" and exported lower-cased as "resume" or
        /// "break".
        /// </summary>
        private enum OnFailureModes
        {
            Resume = 0,
            Break = 1,
        }

        private enum ServiceTypes
        {
            Custom = 0,
            CustomRange = 1,
            ClearDiagInfo = 2,
            ReadDtc = 3,
            ReadDtc_Snapshot = 4,
            ReadDtc_Extended = 5,
            ReadDtc_Snapshot_Extended = 6,
            Sessioncontrol = 7,
            EcuReset = 8,
            TesterPresent = 9,
            ReadData = 10,
            ReadMemory = 11,
            SlaveIdentification = 12,
            EcuList = 13,
            Swe_Lesen = 14,
            Fs_Lesen_Detail = 15,
            Is_Lesen_Detail = 16,
        }

    #region NodeInitialization

        public override void InitAfterUserCreate()
        {
            ModifyName(NodeSearchMode.Methods);
            AddCustomLinks();
        }
        public override void InitAfterLoad()
        {
            // Links are only created on user creation; nodes that are loaded resync their existing
            // links here instead.
            SyncCustomLinks();
        }
    #endregion NodeInitialization

    #region Parameters and properties

        /// <summary>
        /// The stored value is cast straight to the enum, so a value outside 0..2 gives an unnamed
        /// ExecModes whose ToString is the number itself.
        /// </summary>
        private static ExecModes ExecMode(IMalNode jobNode) => (ExecModes)(uint)jobNode.ReadParameterValue("execmode", 0u);
        private static OnFailureModes OnFailure(IMalNode serviceNode) => (OnFailureModes)(byte)serviceNode.ReadParameterValue("onfailure", (byte)0);

    #endregion Parameters and properties

    #region Check parameter input

        public ConfigurationState CheckStateOfCustomLinks()
        {
            ConfigurationState retState = ConfigurationState.Ok;

            // at least one job must be active
            var noJobActive = !MalNode.ChildMalNodeList.Any(link => (link.Active && ((DiagnosticTraceChannel)link.Extension).LinkActive));
            // Every child is cast to DiagnosticTraceChannel. The warning is raised when no child
            // is both active and marked as linked, which includes the case of having no children
            // at all.
            retState |= ManageWarningStatus(UniqueStatusId.WarningAtLeastOneJobMustBeSetActive, Configuration.Properties.Resources.WarningAtLeastOneJobMustBeSetActive, noJobActive);

            // no linked job must be inactive
            var atLeastOneInactive = MalNode.ChildMalNodeList.Any(link => (!link.Active && ((DiagnosticTraceChannel)link.Extension).LinkActive));
            // A separate warning covers a link that is marked but whose node is inactive;
            // DoExportJobs checks TraceJob, not the link node's Active flag.
            retState |= ManageWarningStatus(UniqueStatusId.WarningTracedJobInactive, Configuration.Properties.Resources.WarningTracedJobInactive, atLeastOneInactive);

            return retState;
        }

        public int GetCustomLinkIndex(IMalNode linkTargetNode, IMalNode linkNode)
        {
            return -1;
        }

        public string GetCustomLinkTargetTypeNameParameter(IMalNode linkNode)
        {
            return "LinkedDiagnosticJobTypeName";
        }

        public List<IMalNode> GetLinkTargetNodes()
        {
            // Every diagnostic job node in the whole system is offered as a possible link target,
            // not only those under this trace.
            return DiagnosticJobSequence.GetAllJobNodesOfSystem(MalNode.MalSystem);
        }

        public string GetLinkTypeName(IMalNode linkTargetNode)
        {
            if (linkTargetNode.Extension is DiagnosticJobSequence)
            {
                return "DiagnosticTraceJob";
            }
            return string.Empty;
        }

        public void InitCustomLinkData(IMalNode linkTargetNode, IMalNode linkNode)
        {
        }

        public override ConfigurationState CheckConfiguration()
        {
            ConfigurationState retState = ConfigurationState.Ok;
            retState |= CheckStateOfCustomLinks();
            return retState;
        }

        public override bool CanExport()
        {
            // own conditions
            if (!((DatasetFileFormatBase)MalNode.ParentExtension).CanExport())
            {
                // Export requires the parent dataset file format to be exportable, and its
                // extension is cast directly to DatasetFileFormatBase.
                return false;
            }

            return base.CanExport();
        }

        public void DoExportServices(DatalogConfigurationWriter iw, IMalNode jobNode, List<IMalNode> nodes)
        {
            // Only children typed "DiagnosticJob" that also implement IMalDiagnosticJob become
            // services, written in child-list order.
            jobNode.ChildMalNodeList.Where(x => x.TypeName == "DiagnosticJob" &&  x is IMalDiagnosticJob).ToList().ForEach(x =>
            {
                DoExportService(iw, x, nodes);
            });
        }

        public void DoExportStation(DatalogConfigurationWriter iw, IMalNode jobNode)
        {
            if ((bool)jobNode.ReadParameterValue("useallstations", false))
            {
                // When "useallstations" is set, no station element is written, because the job's
                // useallstations flag already covers it.
                return;
            }

            iw.WriteOpenTag("station");

            // The nearest UDS protocol ancestor is looked up as Ethernet first, then CAN, then
            // CAN-FD; if none is found, the station element is still written but empty.
            IMalNode stationNode = jobNode.GetAncestorOfType("EthProtocolUds") ?? jobNode.GetAncestorOfType("CanProtocolUds") ?? jobNode.GetAncestorOfType("CanFdProtocolUds");
            if (stationNode != null)
            {
                iw.WriteParameter("name", stationNode.Name, DatalogParameterType.String);
            }

            iw.WriteCloseTag("station");
        }

        public void DoExportService(DatalogConfigurationWriter iw, IMalNode serviceNode, List<IMalNode> nodes)
        {
            IMalDiagnosticJob diagnosticJob = serviceNode as IMalDiagnosticJob;
            if (diagnosticJob is null)
            {
                return;
            }

            iw.WriteOpenTag("service");

            iw.WriteParameter("name", diagnosticJob.Name, DatalogParameterType.String);

            // type
            ServiceTypes type = ServiceTypes.Custom;
            // The type is always custom, so the service is described entirely by its sid and its
            // raw parameter bytes.
            iw.WriteParameter("type", type.ToString().ToLower(), DatalogParameterType.StringWithoutInvComma);

            // service id
            int sid = diagnosticJob.JobIdent & 0xFF;
            // Only the low byte of JobIdent is used, so 0x1922 gives a sid of 0x22.
            iw.WriteParameter("sid", sid, DatalogParameterType.IntegerHex);

            // service parameters
            string parameters = "0x";
            List<IMalDiagnosticJobParameter> jobParameterList = diagnosticJob.DiagnosticJobParameterList;
            if (jobParameterList.Count == 0)
            {
                // An empty parameter list still yields one byte, giving "0x00".
                parameters += "00";
            }

            foreach (IMalDiagnosticJobParameter jobParameter in jobParameterList)
            {
                // Only single-byte parameter values are appended, each as two lower-case hex
                // digits, so values [0x10] and [0x03] give "0x1003"; longer values are left out.
                if (jobParameter.Value.Length == 1)
                {
                    parameters += $"{jobParameter.Value[0]:x2}";
                }
            }
            iw.WriteParameter("parameter", parameters, DatalogParameterType.StringWithoutInvComma);

            // onFailure
            string onFailure = OnFailure(serviceNode).ToString().ToLower();
            iw.WriteParameter("onfailure", onFailure, DatalogParameterType.StringWithoutInvComma);

            iw.WriteCloseTag("service");
        }

        public void DoExportJobs(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            List<IMalNode> linkChildren = MalNode.ChildMalNodeList.Where(x => x.Extension is DiagnosticTraceChannel).ToList();
            foreach (IMalNode linkNode in linkChildren)
            {
                DiagnosticTraceChannel link = linkNode.Extension as DiagnosticTraceChannel;
                if (link is null)
                {
                    continue;
                }

                // A link that is not marked as traced, or that has no resolved target, produces no
                // udsjob.
                if (!link.TraceJob || link.LinkTargetNode is null)
                {
                    continue;
                }

                DoExportJob(iw, link.LinkTargetNode, nodes);
            }
        }

        public void DoExportJob(DatalogConfigurationWriter iw, IMalNode jobNode, List<IMalNode> nodes)
        {
            iw.WriteOpenTag("udsjob");

            iw.WriteParameter("name", jobNode.Name, DatalogParameterType.String);
            iw.WriteParameter("useallstations", jobNode, DatalogParameterType.YesNo);

            string execMode = ExecMode(jobNode).ToString().ToLower();
            iw.WriteParameter("execmode", execMode, DatalogParameterType.StringWithoutInvComma);

            // An execution rate is written only for periodic jobs; once and once-on-trigger jobs
            // carry only start and stop.
            if (ExecMode(jobNode) == ExecModes.Periodic)
            {
                iw.WriteParameter("execrate", jobNode, DatalogParameterType.Double);
            }
            
            iw.WriteParameter("start", jobNode, DatalogParameterType.String);
            iw.WriteParameter("stop", jobNode, DatalogParameterType.String);

            // Services are written before the station element, inside the same udsjob element.
            DoExportServices(iw, jobNode, nodes);
            DoExportStation(iw, jobNode);

            iw.WriteCloseTag("udsjob");
        }

        public void DoExport(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            if ((nodes is null) || (nodes.Count == 0))
            {
                // Nothing is written when the node list is null or empty.
                return;
            }

            if (!CanExport())
            {
                return;
            }

            iw.WriteOpenTag("diag");

            iw.WriteParameter("name", MalNode.ParentMalNode.Name, DatalogParameterType.String);

            // datafileformat
            string dataFileFormat = string.Empty;
            // The parent's type name selects the file format keyword; any other type writes an
            // empty datafileformat value.
            if (MalNode.ParentMalNode.TypeName == "Dataset FileFormat Diagnostic Sr")
            {
                dataFileFormat = "sr";
            }
            else if (MalNode.ParentMalNode.TypeName == "Dataset FileFormat Diagnostic Default")
            {
                dataFileFormat = "default";
            }
            iw.WriteParameter("datafileformat", dataFileFormat, DatalogParameterType.StringWithoutInvComma);

            iw.WriteParameter("usecomments", MalNode, DatalogParameterType.YesNo);

            DoExportJobs(iw, nodes);

            iw.WriteCloseTag("diag");
        }
    #endregion Check parameter input
    }
}
