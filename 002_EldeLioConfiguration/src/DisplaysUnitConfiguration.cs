using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using EldeLio.Configuration.HelperClasses;
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Types;

namespace EldeLio
{
    #region Display Embusys (Open Abk)

    // ##################################################################
    //                DISPKBK (open ABK Display)
    // ##################################################################
    public class DisplayOpenAbk : DisplayBase, ILicensedFeature, IPatchAfterLoad
    {
        // ----------------  License ----------------
        public string LicenceIdentifier { get { return "UI_OPENABK"; } }

        // ----------------  IPatchAfterLoad ----------------

        public bool PatchingDone { get; private set; }

        // Special patch
        public void PatchAfterLoad(int major, int minor, int revision)
        {
            // Display OpenABK
            // Change the existing display type to datalog libio embusys types
            if (major == 15 && minor == 10 && revision == 0)
            {
                // openABK extension
                IMalNode dispKbkExt = MalNode.ChildMalNodeList.Find(x => x.TypeId == "31434145-0040-0004-3143-414520202020");
                // Only configurations loaded from version 15.10.0 are converted. The old openABK
                // extension is found by its TypeId, and if it is absent nothing is changed here.
                if (dispKbkExt != null)
                {
                    // create new node
                    IMalNode createNode = MalNode.AddComponent("Display openABK Page");
                    if (createNode != null)
                    {
                        // The replacement keeps the old name and comment. The name matters because
                        // CheckPropertyName compares display names. The new node is then moved to
                        // the old node's index so the order of the children is kept.
                        createNode.Name = dispKbkExt.Name;
                        createNode.Comment = dispKbkExt.Comment;

                        // Move Position
                        MalNode.MoveComponent(createNode, MalNode.ChildMalNodeList.IndexOf(dispKbkExt));

                        // copy channels
                        foreach (IMalNode dispKbk in dispKbkExt.ChildMalNodeList)
                        {
                            // Each old child becomes a new channel with the same channel link and
                            // tag. If AddComponent returns null, that channel is not carried over,
                            // because the old node is removed after the loop in any case.
                            IMalNode channelNode = createNode.AddComponent("Display openABK Channel");
                            if (channelNode != null)
                            {
                                ((IMalChannelLink)channelNode).LinkedChannel = ((IMalChannelLink)dispKbk).LinkedChannel;
                                // A missing tag is written as an empty string.
                                channelNode.SetParameter("tag", dispKbk.ReadParameterValue("tag", String.Empty).ToString());
                            }
                        }

                        // remove old node
                        MalNode.RemoveComponent(dispKbkExt, false);
                    }
                }

                // EMBU chart config extension
                IMalNode extFileNode = MalNode.GetFirstChildOfType("ExternalFiles", false);
                if (extFileNode != null)
                {
                    // Only the old EMBU chart file is turned into layout settings: app export is
                    // switched off, layout export is switched on, and the file location becomes
                    // the layout file name. The whole ExternalFiles node is removed afterwards,
                    // whether or not this child was found.
                    IMalNode extFileChild = extFileNode.ChildMalNodeList.Find(x => x.TypeName == "ExternalFileEMBUChartOld");
                    if (extFileChild != null)
                    {
                        ExternalFile extFile = extFileChild.Extension as ExternalFile;
                        if (extFile != null)
                        {
                            EnableExportAppConfiguration = false;
                            EnableOpenAbkLayout = true;
                            FileNameOpenAbkLayout = extFile.FileLocation;
                        }
                    }
                    // remove node
                    MalNode.RemoveComponent(extFileNode, false);
                }
            }

            // Patching done
            PatchingDone = true;
        }

        // ----------------  Check Functions ----------------
        
        // check property name
        private ConfigurationState CheckPropertyName()
        {
            // get list of BusCheck and SignalCheck on all CAN modules
            List<IMalNode> busCheckDisplayNames =
                Connector.GetAllConnectorNodesOfSystem(MalNode.MalSystem)
                    .Where(x => x.Extension is ConnectorCan)
                    .SelectMany(can => can.ChildMalNodeList)
                    .Where(child => child.Extension is AudioInModule)
                    .SelectMany(audio => audio.ChildMalNodeList)
                    .Where(device => device.Extension is AudioInDevice)
                    .ToList();

            // add list of displays
            busCheckDisplayNames.AddRange(
                MalNode.MalSystem.ChildMalNodeList.Where(x => x.Extension is Displays)
                    .SelectMany(x => x.ChildMalNodeList)
                    .Where(x => x.Extension is DisplayOpenAbk)
                );

            // is Name equal ?
            bool doDisplayNamesMatch = busCheckDisplayNames.Any(x => x.Extension != this && x.Name == MalNode.Name);

            // warning message
            return ManageWarningStatus(LoggerObject.UniqueStatusId.ErrorNotAllowedEqualNames,
                Resources.ErrorNotAllowedEqualNames, doDisplayNamesMatch);
        }

        // Check that the app export finds an openABK page with content
        private ConfigurationState CheckAppExport()
        {
            // status return value
            int retValue = (int)ConfigurationState.Ok;
            bool violatingConfiguration = false;

            // go through list and find the openABK object with app configuration page
            var appConfigObject = MalNode.ChildMalNodeList.Find(x => x.TypeName == "Display openABK Page") as IMalServiceOpenAbk;
            if (appConfigObject != null)
            {
                // The warning is raised only when the page exists, has no children, and app export
                // is enabled. A missing page raises no warning.
                violatingConfiguration = EnableExportAppConfiguration && appConfigObject.ChildMalNodeList.Count == 0;
            }

            // manage warning message (App export not possible if there is no layout page)
            retValue |= (int)ManageWarningStatus(LoggerObject.UniqueStatusId.WarningAppExportNotPossible,
                Resources.WarningAppExportNotPossible,
                violatingConfiguration);

            return (ConfigurationState)retValue;
        }

        //---------------------------------------------------------------------
        // EMBUSYS AND ECA CONFIG
        // 
        // - Layout ECA: the layout file must exist if the layout export is enabled
        // ---------------------------------------------------------------------

        // filename layout ECA is mandatory if the layout export is enabled
        public ConfigurationState CheckEcaConfiguration()
        {
            // status return value
            int retValue = (int)ConfigurationState.Ok;

            // When layout export is disabled the && stops before File.Exists, so the empty name
            // the getter returns in that case never produces a warning.
            bool violatingConfiguration = EnableOpenAbkLayout && !File.Exists(FileNameOpenAbkLayout);

            // manage warning message
            retValue = (int)ManageWarningStatus(LoggerObject.UniqueStatusId.WarningEmbuSysLayoutEcaFileDoesNotExist, Resources.WarningEmbuSysLayoutEcaFileDoesNotExist, violatingConfiguration);

            return (ConfigurationState)retValue;
        }

        // sums up the different checks for defined status of the configuration
        public override ConfigurationState CheckConfiguration()
        {
            // The single "|" runs all checks, never stopping early, so every warning status is
            // refreshed on each call and the flags of all results are combined.
            return ConfigurationState.Ok | CheckPropertyName() | CheckAppExport() | CheckEcaConfiguration();
        }

        // checks the firmware parameters of the node and creates the dlua package
        public string CreateEmbuSysFwDlua(string fileName, IMalNode node)
        {
            // The casts accept null but throw if the parameter holds a non-string value. The
            // exception is caught by FuncCreateEmbuSysFwDlua.
            string firmwareFileName = (string)node.GetParameter("dluaFirmwareFile");
            string version = (string)node.GetParameter("dluaFirmwareVersion");

            // basic checks
            if (string.IsNullOrEmpty(firmwareFileName))
            {
                return Resources.ErrorOpenAbkFirmwareFileEmpty;
            }

            if (string.IsNullOrEmpty(version))
            {
                return Resources.ErrorOpenAbkFirmwareVersionEmpty;
            }

            // create dlu firmware package
            string ret = FileNameDluaFirmwareExists(firmwareFileName);
            // Emptiness was already rejected above, so here this only reports a file that does not
            // exist. The file is checked before the version format.
            if (!string.IsNullOrEmpty(ret))
            {
                return ret;
            }

            // The version is known to be non-null here, which Regex.IsMatch requires. "1.2.3" and
            // "10.0.25" pass, while "1.2" and "v1.2.3" fail.
            ret = VersionDluaFirmwareRightFormat(version);
            if (!string.IsNullOrEmpty(ret))
            {
                return ret;
            }

            // An empty return means the package was written. Any other value is a message for the
            // user.
            return CreateOpenAbkDluaPackage(fileName, firmwareFileName, version);
        }

        public string CreateOpenAbkDluaPackage(string dluaFileName, string firmwareFileName, string versionNumber)
        {
            string ret = string.Empty;

            // create temporary dlu firmware file name
            string dluFileName = Path.GetTempPath() + "datalog.dlu";
            // Both temporary files have fixed names in the temp folder, so two exports running at
            // the same time share these paths. Existing files are deleted first because File.Copy
            // throws when the destination exists.
            string tempFirmwareSwPath = Path.GetTempPath() + Path.GetFileName(firmwareFileName);

            // cleanup first
            if (File.Exists(dluFileName))
            {
                File.Delete(dluFileName);
            }
            if (File.Exists(tempFirmwareSwPath))
            {
                File.Delete(tempFirmwareSwPath);
            }

            try
            {
                // create list of post files
                string tempFwPostFileName = Path.GetFileName(firmwareFileName);
                // The MD5 sum is taken from the source file before the copy is made.
                string tempFwFileMd5Sum = DluaCreation.CreateMd5Sum(firmwareFileName);
                File.Copy(firmwareFileName, tempFirmwareSwPath);
                // The dlu file refers to the firmware by file name only, which matches the name of
                // the copy packed next to it.
                DluaCreation.WriteDluOpenAbkFwFile(dluFileName, tempFwPostFileName, versionNumber, "Display_EMBU-Sys_Candice", tempFwFileMd5Sum);
                string[] postFiles = { dluFileName, tempFirmwareSwPath };
                DluaCreation.CreateDluaFile(dluaFileName, postFiles);
            }
            catch (Exception ex)
            {
                // Failures are returned as text, so the cleanup below runs on success and on
                // failure alike.
                ret = ex.ToString();
            }
            
            // cleanup
            if (File.Exists(dluFileName))
            {
                File.Delete(dluFileName);
            }

            if (File.Exists(tempFirmwareSwPath))
            {
                File.Delete(tempFirmwareSwPath);
            }
            return ret;
        }

        // App Export
        public bool EnableExportAppConfiguration
        {
            // Defaults to true when the parameter is not set.
            get { return (bool)MalNode.ReadParameterValue("enableExportAppConfiguration", true); }
            set { MalNode.SetParameter("enableExportAppConfiguration", value); }
        }

        //--- Layout file VDT (version EMBU-sys) ---
        // enable export
        public bool EnableOpenAbkLayout
        {
            // The openABK layout flag is stored under the parameter name
            // "enableExportEcaConfiguration".
            get { return (bool)MalNode.ReadParameterValue("enableExportEcaConfiguration", true); }
            set { MalNode.SetParameter("enableExportEcaConfiguration", value); }
        }

        // filename of Layout EMBU-sys
        public string FileNameOpenAbkLayout
        {
            // The stored file name is kept while export is disabled, but it is hidden from
            // readers.
            get
            {
                // if exporting is disabled, return empty string as filename to avoid warning messages
                return !EnableOpenAbkLayout
                    ? String.Empty
                    : MalNode.ReadParameterValue("filenameEcaConfiguration", String.Empty).ToString();
            }
            set { MalNode.SetParameter("filenameEcaConfiguration", value); }
        }

        // notification filename for openAbk export
        public bool IgnoreFromCcmiOption { get; private set; }

        // ------------- Notification functions ----------

        // notification for Embu-sys layout filename
        // Ignore the ECA file from DLCONFIGImport when the .eca filename is set or changes
        // OpenABK / EMBU-Sys Layout
        public void NotificationFileNameEca(string newValue)
        {
            // Within this class the flag is only ever set to true, and the new value itself is not
            // used.
            IgnoreFromCcmiOption = true;
        }

        // notification of openABK eca file export enable or disable
        public void NotificationEnableExportEca(bool newValue)
        {
            IgnoreFromCcmiOption = true;
        }

        // ------------ Property field functions ------------
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage] // code pass called by GUI only
        public string FuncCreateEmbuSysFwDlua(IMalNode[] nodes)
        {
            string ret = string.Empty;
            try
            {
                // for every single display open
                foreach (IMalNode target in nodes)
                {
                    // One save dialog is shown per node. Cancelling returns at once, skips the
                    // remaining nodes, and shows no popup.
                    string targetFile = IPEDialogHelper.AskForFile(
                        new IPEDialogHelper.FileSaveParams(string.Empty,
                            "dataLog update archives (*.dlua)|*.dlua", 0, ""));
                    if (string.IsNullOrEmpty(targetFile))
                    {
                        return  string.Empty;
                    }

                    // ret is overwritten on each pass, so only the last node's result reaches the
                    // popup below.
                    ret = CreateEmbuSysFwDlua(targetFile, target);
                    if (string.IsNullOrEmpty(ret))
                    {
                        MalNode.MalSystem.AddStatusInformation(Resources.InformationExportOfDluaWentFine);
                    }
                }
            }
            catch (Exception ex)
            {
                ret = ex.ToString();
            }

            if (!string.IsNullOrEmpty(ret))
            {
                MalNode.AddPopupMessage(StatusType.ERROR, ret);
            }

            return ret;
        }

        // ------------ Export configuration ------------

        // export settings
        public override void DoExportSettings(DatalogConfigurationWriter iw)
        {
            // Bus check priorities
            iw.WriteOpenTag("buscheck");
            // Bus check values come from the parameters suffixed "2". This keeps them apart from
            // the signal check pair, which is written under the same names below.
            iw.WriteParameter("violation_priority", MalNode.GetParameter("violation_priority2"), DatalogParameterType.Integer);
            iw.WriteParameter("status_priority", MalNode.GetParameter("status_priority2"), DatalogParameterType.Integer);
            iw.WriteCloseTag("buscheck");

            // signal check priorities
            iw.WriteOpenTag("signalcheck");
            iw.WriteParameter("violation_priority", this.MalNode, DatalogParameterType.Integer);
            iw.WriteParameter("status_priority", this.MalNode, DatalogParameterType.Integer);
            iw.WriteCloseTag("signalcheck");
        }

        // ------------------- check file existence -------------------
        public string FileNameDluaFirmwareExists(string newValue)
        {
            // check file exists until now
            if (!string.IsNullOrEmpty(newValue) && !File.Exists(newValue))
            {
                // An empty name passes this check. Callers that need a file must reject emptiness
                // themselves.
                return Resources.ErrorFileDoesNotExist;
            }

            return string.Empty;
        }
        /// <summary>
        /// Regex.IsMatch throws on null, so callers must pass a non-null string.
        /// </summary>
        public string VersionDluaFirmwareRightFormat(string newValue)
        {
            // must be in the format n.n.n where n is a number
            if (!Regex.IsMatch(newValue, "^\\d+\\.\\d+\\.\\d+$"))
            {
                return Resources.ErrorDluaVersionNumberWrongFormat;
            }

            return string.Empty;
        }

        // EMBU-sys dynamic eca export
        private string _tempAppConfigurationFileName = string.Empty;

        // ------------- IPEmotion export (call from NodeUtility) ------------
        // returns the dynamic app configuration file if app config is enabled and it is not empty
        public string GetAppConfiguration()
        {
            if (EnableExportAppConfiguration)
            {
                // go through list and find the openABK object with app configuration page
                var appConfigObject = MalNode.ChildMalNodeList.Find(x => x.TypeName == "Display openABK Page") as IMalServiceOpenAbk;
                if (appConfigObject != null && appConfigObject.ChildMalNodeList.Count > 0)
                {
                    // create temporary layout
                    _tempAppConfigurationFileName = Path.GetTempFileName();
                    // The file from GetTempFileName already exists, and its name is kept in the
                    // field even if the export fails, so ReleaseAppConfiguration still deletes it.
                    // A second call before release replaces the field, and the earlier file is
                    // then no longer tracked.
                    string result = appConfigObject.ExportAppConfiguration(_tempAppConfigurationFileName);
                    if (string.IsNullOrEmpty(result))
                    {
                        // return filename
                        return _tempAppConfigurationFileName;
                    }
                    
                    // On failure the message is only traced, and the caller gets an empty string,
                    // as when nothing was exported.
                    MalNode.TraceInformation(MalNode.MalConfiguration.Name + ": GetAppConfiguration: " + result);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Free API exported file
        /// </summary>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void ReleaseAppConfiguration()
        {
            // remove layout save file
            if (!string.IsNullOrEmpty(_tempAppConfigurationFileName) && File.Exists(_tempAppConfigurationFileName))
            {
                try
                {
                    // A failed delete is only traced and is not passed on to the caller.
                    File.Delete(_tempAppConfigurationFileName);
                }
                catch (Exception ex)
                {
                    MalNode.TraceInformation(MalNode.MalConfiguration.Name + ": Exception: " + ex.Message);
                }
            }
            // The field is cleared even when the delete failed.
            _tempAppConfigurationFileName = string.Empty;
        }
    }
    #endregion Display Open Abk

    #region Display Lantavio

    // ##################################################################
    //                DISPCAETEC (LANTAVIO Display)
    // ##################################################################
    public class DisplayLantavio : DisplayBase, IPatchAfterLoad
    {
        // ----------------  IPatchAfterLoad ----------------

        public bool PatchingDone { get; private set; }

        // Special patch
        public void PatchAfterLoad(int major, int minor, int revision)
        {
            // Display Lantavio
            // Change the existing display type to datalog libio lantavio types
            if (major == 15 && minor == 10 && revision == 0)
            {
                // lantavio extension
                IMalNode dispKbkExt = MalNode.ChildMalNodeList.Find(x => x.TypeId == "31434145-0040-0003-3143-414520202020");
                // This is the same 15.10.0 conversion as for openABK, but without copying tags and
                // without handling external files.
                if (dispKbkExt != null)
                {
                    // create new node
                    IMalNode createNode = MalNode.AddComponent("Display LANTAVIO Page");
                    if (createNode != null)
                    {
                        createNode.Name = dispKbkExt.Name;
                        createNode.Comment = dispKbkExt.Comment;

                        // Move Position
                        MalNode.MoveComponent(createNode, MalNode.ChildMalNodeList.IndexOf(dispKbkExt));

                        // copy channels
                        foreach (IMalNode dispKbk in dispKbkExt.ChildMalNodeList)
                        {
                            IMalNode channelNode = createNode.AddComponent("Display LANTAVIO Channel");
                            if (channelNode != null)
                            {
                                ((IMalChannelLink)channelNode).LinkedChannel = ((IMalChannelLink)dispKbk).LinkedChannel;
                            }
                        }

                        // remove old node
                        MalNode.RemoveComponent(dispKbkExt, false);
                    }
                }
            }
            // Patching done
            PatchingDone = true;
        }

        // ----------------  Export configuration ----------------

        // export settings
        public override void DoExportSettings(DatalogConfigurationWriter iw)
        {
            // general settings
            iw.WriteParameter("autoscrolldefault", this.MalNode, DatalogParameterType.Bool);
            // The delay is written as a milliseconds value.
            iw.WriteParameter("autoscrolldelay", this.MalNode, DatalogParameterType.Milliseconds);

            // Bus check priorities
            iw.WriteOpenTag("buscheck");
            iw.WriteParameter("violation_priority", MalNode.GetParameter("violation_priority2"), DatalogParameterType.Integer);
            iw.WriteParameter("status_priority", MalNode.GetParameter("status_priority2"), DatalogParameterType.Integer);
            iw.WriteCloseTag("buscheck");

            // signal check priorities
            iw.WriteOpenTag("signalcheck");
            iw.WriteParameter("violation_priority", this.MalNode, DatalogParameterType.Integer);
            iw.WriteParameter("status_priority", this.MalNode, DatalogParameterType.Integer);
            iw.WriteCloseTag("signalcheck");
        }
    }
    #endregion Display LANTAVIO

    #region Display ECU
    // ##################################################################
    //                Ecu Configuration
    // ##################################################################
    public class EcuConfiguration : LoggerObject
    {
        // ----------------  Lifecycle ----------------
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage] // no test use cases
        public override void InitAfterUserCreate()
        {
            InitAfterUserCreateForChildren();
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage] // no test use cases
        public override void CleanupBeforeUserDelete()
        {
            CleanupBeforeUserDeleteForChildren();
        }
    }
    #endregion Display ECU
}
