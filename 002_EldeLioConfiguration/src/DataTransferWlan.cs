/*
 * Checks, exports and imports the WLAN data-transfer target, a licensed feature identified as
 * DT_WLAN. CheckConfiguration warns when none of the node's children is active. DoExport writes a
 * "wlan" block of transfer limits, ap_scan and checksum settings, followed by one nested block per
 * access point child. The static DoImport finds the wlan section of the read configuration, walks
 * the system node down through DataTransfer and Targets, and creates the Wlan component if it is
 * missing. It then passes the section to the instance DoImport, which sets the parameters and
 * imports the access points.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using EldeLio.Configuration.Properties;
using CALVETIX.Import.Interfaces;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    /// <summary>
    /// Handle WLAN Data Transfer configuration inside the Device application.
    /// </summary>
    public class Wlan : DataTransferConnection, ILicensedFeature
    {
        public override string Type => "wlan";

        #region ILicensedFeature Memebers
        public string LicenceIdentifier {
            get { return @"DT_WLAN"; }
        }
        #endregion

        public override void InitAfterUserCreate()
        {
            base.InitAfterUserCreate();
            // Besides the base initialisation, the child nodes are initialised as well, so access
            // points created with the target get their own defaults.
            InitAfterUserCreateForChildren();
        }

        public ConfigurationState CheckAccessPointActive()
        {
            var warningflag = false;
            // Any returns false for an empty child list, so a WLAN target with no access points
            // also raises the warning.
            warningflag = !MalNode.ChildMalNodeList.Any(x => x.Active);
            return ManageWarningStatus(LoggerObject.UniqueStatusId.WarningAtLeastOneAccessPointMustBeActive,
                                       Resources.WarningAtLeastOneAccessPointMustBeActive, warningflag);
        }

        public override ConfigurationState CheckConfiguration()
        {
            return ConfigurationState.Ok | CheckAccessPointActive();
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport()) 
                return string.Empty;

            MalNode.SetCurrentOperation(Resources.CurrentOperationExportingDataTransferTargetWlan);

            iw.WriteOpenTag(@"wlan");
            iw.WriteParameter(@"max_occurrence", ((MaxOccurrenceTypes)(byte)MalNode.GetParameter(@"max_occurrence")).ToString(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter(@"max_occurrence_interval", MalNode, DatalogParameterType.Minutes);
            iw.WriteParameter(@"max_datatransfer", ((MaxDataTransferTypes)(byte)MalNode.GetParameter(@"max_datatransfer")).ToString(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter(@"max_datatransfer_interval", MalNode, DatalogParameterType.Minutes);
            iw.WriteParameter(@"ap_scan", MalNode, DatalogParameterType.Integer);
            iw.WriteParameter(@"md5sum_recheckiterations", MalNode, DatalogParameterType.Integer);
            iw.WriteParameter(@"md5sum_recheckdelay", MalNode, DatalogParameterType.Milliseconds);
            iw.WriteParameter(@"md5sum_maxfailedchecks", MalNode, DatalogParameterType.Integer);
            
            // Export access points
            foreach (IMalNode ch in MalNode.GetChildListOfType(@"AccessPoint", false))
                ((AccessPoint)ch.Extension).DoExport(iw);

            iw.WriteCloseTag(@"wlan");
            return string.Empty;
        }

        [ExcludeFromCodeCoverage]
        public override void DoImport(DatalogConfigurationReader reader, CfgNode cfgSection)
        {
            // The base import runs first; the parameters below are then read from this section,
            // with recheck iterations and ap_scan read as Byte and max failed checks as Ushort.
            base.DoImport(reader, cfgSection);
            cfgSection.SetMalNodeParameter(MalNode, @"md5sum_recheckiterations", DatalogParameterType.Byte);
            cfgSection.SetMalNodeParameter(MalNode, @"md5sum_recheckdelay", DatalogParameterType.Milliseconds);
            cfgSection.SetMalNodeParameter(MalNode, @"md5sum_maxfailedchecks", DatalogParameterType.Ushort);
            cfgSection.SetMalNodeParameter(MalNode, @"ap_scan", DatalogParameterType.Byte);
            // Access points are imported last, under this target's node.
            AccessPoint.DoImport(MalNode, reader);
        }

        [ExcludeFromCodeCoverage]
        public static void DoImport(IMalNode malSystem, DatalogConfigurationReader reader)
        {
            malSystem.SetCurrentOperation(Resources.CurrentOperationImportingDataTransferTargetWlan);
            CfgNode cfgSection = reader.Find(@"datalog_cfg.settings.datatransfer.wlan");
            // Each missing level returns without changing anything, although the current operation
            // text has already been set.
            if (cfgSection == null) 
                return;
            IMalNode dataTransferNode = malSystem.ChildMalNodeList.Find(x => x.TypeName == @"DataTransfer");
            if (dataTransferNode == null) 
                return;
            IMalNode dataTransferTargetsNode = dataTransferNode.ChildMalNodeList.Find(x => x.TypeName == "Targets");
            if (dataTransferTargetsNode == null) 
                return;
            // Only the Wlan node is created when absent; DataTransfer and Targets must already
            // exist in the system node.
            IMalNode dataTransferTargetWlanNode = dataTransferTargetsNode.ChildMalNodeList.Find(x => x.TypeName == "Wlan") ??
                                               dataTransferTargetsNode.AddComponent(@"Wlan");
            // If AddComponent returns null, nothing is imported.
            if (dataTransferTargetWlanNode == null) 
                return;
            ((Wlan)dataTransferTargetWlanNode.Extension).DoImport(reader, cfgSection);
        }
    }
}
