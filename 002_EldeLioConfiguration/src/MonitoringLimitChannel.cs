/*
 * Implements a limit monitoring channel on top of the formula-owning base: it registers for the
 * logger's pre-save event, converts one older stored output layout after load, adds formula checks
 * to validation, and writes a signal_value export element. That element carries the signal's
 * namespace name, the comparison mode, the formula, timing values and the inherited actions block.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class MonitoringLimitChannel : MonitoringFormulaOwner, IPatchAfterLoad
    {
        public MonitoringLimitChannel() : base("term")
        {
        }

        public override void InitAfterUserCreate()
        {
            var logger = (Logger)MalNode.MalSystem.Extension;
            // Subscribing here and again in InitAfterLoad covers channels that are created by the
            // user as well as channels loaded from file; CleanupBeforeUserDelete removes the
            // handler.
            logger.PreSaveEvent += OnPreSaveEvent;
            
            base.InitAfterUserCreate();
        }

        public override void InitAfterLoad()
        {
            ((Logger)MalNode.MalSystem.Extension).PreSaveEvent += OnPreSaveEvent;
            
            base.InitAfterLoad();
        }

        public override void CleanupBeforeUserDelete()
        {
            ((Logger)MalNode.MalSystem.Extension).PreSaveEvent -= OnPreSaveEvent;
            // The handler is removed and the formula dropped before base cleanup deletes the
            // children.
            FormulaHandler.RemoveFormulaIfNecessary();
            base.CleanupBeforeUserDelete();
        }

        public bool PatchingDone { get; private set; }

        public void PatchAfterLoad(int major, int minor, int revision)
        {
            // Applies only to that one loaded version: bit 0 of "Output" maps to the display
            // action and bit 1 to the logfile action, so Output = 3 turns both on, and the trigger
            // child is then reinitialized.
            if (major == 15 && minor == 10 && revision == 0)
            {
                var output = (int)MalNode.ReadParameterValue("Output", 0);
                ActionDisplay = (output & 1) == 1;
                ActionLogfile = (output & 2) == 2;
				InitTriggerNode();
            }

            // Set for every version, so this flag shows that the patch step ran, not that a
            // conversion took place.
            PatchingDone = true;
        }

        [ExcludeFromCodeCoverage]
        public bool IsMonitoringBooleanChannel
        {
            get
            {
                return MalNode.TypeName.Equals("MonitoringBooleanChannel");
            }
        }

        protected override bool NeedsSignalName()
        {
            return true;
        }
        
        public override ConfigurationState CheckConfiguration()
        {
            return ConfigurationState.Ok | base.CheckConfiguration() | CheckFormula();
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
            {
                return string.Empty;
            }
            MalNode.SetCurrentOperation(EldeLio.Configuration.Properties.Resources.CurrentOperationExportingMonitoring);
            iw.WriteOpenTag("signal_value");
            iw.WriteParameter("name", MalNode.Name, DatalogParameterType.String);
            // Looks the signal up in the full channel list; when no signal is found, an empty
            // namespace name is written.
            var signalNode = MalNode.MalSystem.GetChannelList().Find(x => x.Extension is SignalNamespace && x.Name == Signal);
            var namespaceSignal = (signalNode != null) ? ((SignalNamespace)signalNode.Extension).NamespaceSignal : string.Empty;
            iw.WriteParameter("signal", namespaceSignal, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("mode", ((Monitoring.OperationMode)(int)MalNode.GetParameter("mode")).ToString(),
                DatalogParameterType.StringWithoutInvComma);
            ExportFormulaString(iw);
            iw.WriteParameter("continuity", MalNode, DatalogParameterType.Milliseconds);
            // When repetition is disabled, an interval of 0 is written instead of the stored
            // value.
            if ((bool)MalNode.ReadParameterValue("enableRepeatInterval", false))
            {
                iw.WriteParameter("repeatinterval", MalNode, DatalogParameterType.Milliseconds);
            }
            else
            {
                iw.WriteParameter("repeatinterval", 0.0, DatalogParameterType.Milliseconds);
            }
            ExportActions(iw);
            iw.WriteCloseTag("signal_value");
            return string.Empty;
        }
    }
}
