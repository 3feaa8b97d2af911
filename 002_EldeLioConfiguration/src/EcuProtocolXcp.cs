/*
 * Describes one XCP station (CAN, CAN FD, FlexRay or UDP transport) whose settings are stored as
 * parameters on MalNode, and adds trigger handling from its base class. Its properties read and
 * write those parameters. Many of them are gated by
 * LoggerObject.RegistryOption_XetkBinaryScriptSupported, and the XETK file lists are kept as
 * comma-separated strings that the list properties split and join. Lifecycle hooks keep the custom
 * station links in step with the node, and PatchAfterLoad migrates older parameters after a
 * project loads. CheckConfiguration clears the XETK warnings and then raises them again through
 * the individual checks. DoExport writes one station block, and DoExportStations wraps every
 * exportable station in a single xcp block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.BaseEx.ErrorHandling;
using CALVETIX.Shared.Types;

using EldeLio.Configuration.HelperClasses;
using EldeLio.Configuration.Properties;

namespace EldeLio
{
    /// <summary>
    /// Configuration for the XCP protocol station side
    /// </summary>
    public class EcuProtocolXcp : TriggerConfigForEcuProtocol, ILicensedFeature, ISignalEngineStation,
                                  ITriggerConfiguration, IPatchAfterLoad, IEthernetDeviceMember
    {
        /// <summary>
        /// Number of XETK device slots. It matches the three xetkDeviceNName parameters and bounds
        /// the loops in the dialog methods.
        /// </summary>
        private const int maxXetkDeviceTypes = 3;
        /// <summary>
        /// Separator for the CSV-encoded file lists. The list getters split with
        /// StringSplitOptions.None, so empty entries survive and each device keeps its position.
        /// </summary>
        private const string csvSeparator = ",";

        /// <summary>
        /// Passes the parameter names for trigger mode, start and stop to the base trigger
        /// configuration, and makes the trigger options selectable.
        /// </summary>
        public EcuProtocolXcp() : base("triggerMode", "start", "stop", TriggerSelectionOptions.Selectable)
        {
        }

        #region ILicensedFeature implementation

        /// <summary>
        /// Builds a comma-separated licence id. "SE_XCP" is always present, ",SE_SKB" is added when
        /// seed and key is used, and ",EDITION_DL" is added when the node three levels up is a
        /// FlexRay or Ethernet connector. Example: seed and key on a FlexRay station yields
        /// "SE_XCP,SE_SKB,EDITION_DL".
        /// </summary>
        public string LicenceIdentifier
        {
            get
            {
                var id = "SE_XCP";

                // The cast throws if MalNode is not an XCP protocol node.
                if (((IMalProtocolXcp) MalNode).UseSeedAndKey)
                {
                    id += ",SE_SKB";
                }

                // Walks up exactly three parents. A null parent anywhere on that path throws here.
                if (MalNode.ParentMalNode.ParentMalNode.ParentMalNode is IMalConnectorFlexRay ||
                    MalNode.ParentMalNode.ParentMalNode.ParentMalNode is IMalConnectorEth)
                {
                    id += ",EDITION_DL";
                }

                return id;
            }
        }

        #endregion

        #region ISignalEngineStation implementation

        /// <summary>
        /// The station is the parent node, so the station name is that parent's name and not the
        /// protocol node's own name.
        /// </summary>
        public string StationName => MalNode.ParentMalNode.Name;
        public IMalNode StationNode => MalNode.ParentMalNode;

        #endregion

        /// <summary>
        /// Destination IPv4 address as stored on a UDP node. For CAN or FlexRay nodes the cast
        /// yields null and the address is 0.
        /// </summary>
        public uint Address
        {
            get
            {
                var castInterface = MalNode as IMalProtocolXcpUdp;

                return castInterface?.DestinationIpAddress ?? 0;
            }
        }

        /// <summary>
        /// Only XCP/UDP stations take part in an Ethernet network; every other node type returns
        /// null.
        /// </summary>
        public IEthernetNetworkProvider NetworkProvider
        {
            get
            {
                if (!(MalNode is IMalProtocolXcpUdp)) return null;

                // The ancestor result is dereferenced without a check, so a UDP node must sit
                // below an Ethernet connector node.
                var ethernetConnectorNode =
                    MalNode.GetAncestorOfType(typeof(IMalConnectorEth));
                return ethernetConnectorNode.Extension as ConnectorEth;
            }
        }

        #region Public Properties

        public bool Brs
        {
            get
            {
                // Reads with a default of false, so a node without the parameter reports no bit
                // rate switch.
                return (bool)MalNode.ReadParameterValue("brs", false);
            }
            set
            {
                // Can-FD node has "brs" parameter. Other CAN like nodes do not have "brs" parameter
                if (MalNode.TypeName == "CanFdProtocolXcp")
                {
                    // For every other node type the write is dropped, so setting Brs on a classic
                    // CAN node does nothing.
                    MalNode.SetParameter("brs", value);
                }
            }
        }

        #endregion Public Properties

        #region Public Functions

        /// <summary>
        /// Called after the user has added a node in tree, so that we can initialize stuff (e.g.: get EPK)
        /// Be aware that it is possible that the user removes the node after this method is called
        /// IPEmotion handles that well, but if we add some long lasting processing here, we should keep that in mind
        /// </summary>
        public override void InitAfterUserCreate()
        {
            // Base initialisation runs first. Then the EPK of the parent ECU is copied into
            // getIdIdentifier, so a new station starts out matching its ECU. Finally the XCP
            // station links are created.
            base.InitAfterUserCreate();

            MalNode.SetParameter("getIdIdentifier",((IMalEcu)MalNode.ParentMalNode).Epk);
            CustomLinkManager.AddLinks(MalNode, CustomLinkType.XcpStation);
        }

        /// <summary>
        /// Loaded nodes do not pass through InitAfterUserCreate, so the links are re-created here
        /// after the base load handling. The saved getIdIdentifier is left as it was.
        /// </summary>
        public override void InitAfterLoad()
        {
            base.InitAfterLoad();
            CustomLinkManager.AddLinks(MalNode, CustomLinkType.XcpStation);
        }

        /// <summary>
        /// Called by the framework before the user removes the node
        /// </summary>
        public override void CleanupBeforeUserDelete()
        {
            // Links are removed before the base cleanup runs, while the node is still fully in
            // place.
            CustomLinkManager.RemoveLinks(MalNode, CustomLinkType.XcpStation);
            base.CleanupBeforeUserDelete();
        }

        public void NotificationPropertyName(string newName)
        {
            // Keeps the XCP station link names in step with the node after its name property
            // changes.
            CustomLinkManager.RenameLinks(MalNode, CustomLinkType.XcpStation);
        }

        public void NotificationPropertyActive(bool newValue)
        {
            // Passes the node's new active flag on to its station links.
            CustomLinkManager.ActivateLinks(MalNode, CustomLinkType.XcpStation, newValue);
        }

        /// <summary>
        /// Builds exactly three dialog entries, one per device slot, from the device-name
        /// parameters and the CSV file lists. When a list is shorter than the slot index, that
        /// field becomes an empty string, so every slot keeps its position.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public List<IPEDialogHelper.XetkExchange> GetXetkSelectionsForDialog()
        {
            var xetkExchangeParameterList = new List<IPEDialogHelper.XetkExchange>();

            // Only the keys are used below, as the device options offered in each slot. The empty
            // key lets a slot hold no device.
            var deviceDictionary = new Dictionary<string, byte>()
            {
                { "BR-XETK-S3.0A", 0 },
                { "BR-XETK-S1.0A", 1 },
                { "XETK-S30.0C", 2 },
                { "", 255 }
                // XETK has a max of 3 devices
            };

            var deviceNames = new List<string>() { XetkDevice1Name, XetkDevice2Name, XetkDevice3Name };

            for (var index = 0; index < maxXetkDeviceTypes; index++)
            {
                // Each XetkExchange starts from its default value and is filled field by field
                // before it is added.
                IPEDialogHelper.XetkExchange copy = default(IPEDialogHelper.XetkExchange);

                copy.DeviceName = deviceNames[index];
                copy.DeviceNameOptions = new List<string>(deviceDictionary.Keys);
                // Example: with "a.xml,b.xml" stored, slot 0 gets a.xml, slot 1 gets b.xml and
                // slot 2 gets an empty string.
                copy.CpuDescriptionXml = (XetkCpuDescriptionFilesList.Count > index) ? XetkCpuDescriptionFilesList[index] : string.Empty;
                copy.CpuTypeXml = (XetkCpuTypeFilesList.Count > index) ? XetkCpuTypeFilesList[index] : string.Empty;
                copy.XetkCfg = (XetkScriptConfigFilesList.Count > index) ? XetkScriptConfigFilesList[index] : string.Empty;

                xetkExchangeParameterList.Add(copy);
            }

            return xetkExchangeParameterList;
        }

        /// <summary>
        /// Opens the dialog and acts only when the user confirms with OK. It then writes the device
        /// names, rebuilds the three CSV parameters, replaces the XETK warnings with the dialog's
        /// messages and re-runs the conflict checks. Cancelling leaves every parameter untouched.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public void ShowXetkSelectionDialog(IMalNode[] nodes)
        {            
            using (var xetkDialog = IPEDialogHelper.GetXetkSelectionDialog(GetXetkSelectionsForDialog()))
            {
                if (xetkDialog.ShowDialog() == DialogResult.OK)
                {
                    // The dialog's messages are read before any parameter changes. They are
                    // applied only after the old warnings are cleared, so the clearing step cannot
                    // remove them.
                    Dictionary<UniqueStatusId, string> messageList = xetkDialog.CheckDialogContents();
                    var xetkStringList = IPEDialogHelper.GetXetkParametersFromDialog(xetkDialog);

                    var cpu_desc = string.Empty;
                    var cpu_type = string.Empty;
                    var xetkCfg = string.Empty;

                    // Bounded by both the slot count and the returned list, so a shorter result
                    // updates only the slots it contains.
                    for (var index = 0; index < maxXetkDeviceTypes && index < xetkStringList.Count; index++)
                    {
                        if (xetkStringList[index].DeviceName != null)
                        {
                            // Slot index 0 maps to xetkDevice1Name, index 1 to xetkDevice2Name,
                            // and index 2 to xetkDevice3Name. A null name leaves the stored name
                            // unchanged.
                            var deviceNameXChosen = $"xetkDevice{index + 1}Name";
                            MalNode.SetParameter(deviceNameXChosen, xetkStringList[index].DeviceName);
                        }

                        // Each device keeps its place in the lists: a device without files leaves its entry empty
                        if (index > 0)
                        {
                            // A separator goes before every entry after the first, even an empty
                            // one, so the three lists line up slot by slot.
                            cpu_desc += ",";
                            cpu_type += ",";
                            xetkCfg += ",";
                        }

                        // A slot's files are written only when all three are set. If any of them
                        // is missing, all three entries for that slot stay empty, which keeps the
                        // three lists the same length.
                        if (!string.IsNullOrEmpty(xetkStringList[index].CpuDescriptionXml) && !string.IsNullOrEmpty(xetkStringList[index].CpuTypeXml) && !string.IsNullOrEmpty(xetkStringList[index].XetkCfg))
                        {
                            cpu_desc += xetkStringList[index].CpuDescriptionXml;
                            cpu_type += xetkStringList[index].CpuTypeXml;
                            xetkCfg += xetkStringList[index].XetkCfg;
                        }
                    }

                    // TrimEnd drops trailing separators left by empty last slots. Example: files
                    // only in slot 0 give "a.xml,," which becomes "a.xml". Files only in slot 1
                    // give ",b.xml," which becomes ",b.xml", keeping the leading empty entry for
                    // slot 0.
                    MalNode.SetParameter("xetkFilesCsvCpuDesc", cpu_desc.TrimEnd(','));
                    MalNode.SetParameter("xetkFilesCsvCpuType", cpu_type.TrimEnd(','));
                    MalNode.SetParameter("xetkFilesCsvConfig", xetkCfg.TrimEnd(','));

                    RemoveXetkPreviousWarnings();
                    
                    foreach (var messaging in messageList)
                    {
                        ManageWarningStatus(messaging.Key, messaging.Value, true);                    
                    }

                    // Called for its effect on the node: it updates the duplicate-name and
                    // multiple-use warnings to match the values just written.
                    CheckXetkFileConflicts();
                }
            }
        }

        /// <summary>
        /// Clears each XETK-specific warning by calling ManageWarningStatus with the active flag
        /// false. The missing-file warnings and the bytecode error are not in this list, so they
        /// are left as they are.
        /// </summary>
        public void RemoveXetkPreviousWarnings()
        {
            var warningList = new List<UniqueStatusId>();

            // Warnings exclusive of XETK/script configuration
            warningList.Add(UniqueStatusId.WarningXetkDeviceTypeNumNotUnique1);
            warningList.Add(UniqueStatusId.WarningXetkDeviceTypeNumNotUnique2);

            warningList.Add(UniqueStatusId.WarningXetkThreeFileTypesMustBeEqualCount);

            warningList.Add(UniqueStatusId.WarningXetkFileNameDeviceTypeDuplicates);
            warningList.Add(UniqueStatusId.WarningXetkRestartMasterAfterXetkImport);
            warningList.Add(UniqueStatusId.WarningXetkFileMultipleUsed);

            foreach (var warning in warningList)
            {
                ManageWarningStatus(warning, "", false);
            }
        }

        /// <summary>
        /// Compares the three device names in pairs, skipping an empty name on the left side of a
        /// comparison. causeNumber records the higher slot of a matching pair: slots 1 and 2 equal
        /// give 2, and a match involving slot 3 gives 3. The later check of slots 2 and 3 overrides
        /// an earlier 2.
        /// </summary>
        public ConfigurationState CheckXetkDeviceSelections()
        {
            var retval = ConfigurationState.Ok;

            var causeNumber = 0;

            if (!string.IsNullOrEmpty(XetkDevice1Name))
            {
                if (XetkDevice1Name == XetkDevice2Name)
                {
                    causeNumber = 2;
                }
                else if (XetkDevice1Name == XetkDevice3Name)
                {
                    causeNumber = 3;
                }
            }

            if (!string.IsNullOrEmpty(XetkDevice2Name))
            {
                if (XetkDevice2Name == XetkDevice3Name)
                {
                    causeNumber = 3;
                }
            }

            // Cause 3 uses the second warning id, and causes 0 and 2 use the first. When there is
            // no duplicate (cause 0), the first id is cleared because the active flag is false.
            // Example: names "A", "B", "A" give cause 3 and raise the second warning with 3 in its
            // text.
            var warningId = (causeNumber > 2) ? UniqueStatusId.WarningXetkDeviceTypeNumNotUnique2 : UniqueStatusId.WarningXetkDeviceTypeNumNotUnique1;
            // The warning state is ORed into the result, so the returned state reflects whether
            // this warning is active.
            retval |= ManageWarningStatus(warningId, string.Format(Resources.WarningXetkDeviceTypeNumNotUnique, causeNumber), causeNumber != 0);

            return retval;
        }

        /// <summary>
        /// Raises the equal-count warning when the three CSV lists split into different numbers of
        /// entries. An empty parameter counts as zero entries. Example: two description files, two
        /// type files and one config file raise it.
        /// </summary>
        public ConfigurationState CheckXetkFileCount()
        {
            var retval = ConfigurationState.Ok;

            // The third comparison can only be true when one of the first two already is.
            var xetkFilesPresenceConflict = XetkCpuDescriptionFilesList.Count != XetkCpuTypeFilesList.Count || 
                                            XetkCpuDescriptionFilesList.Count != XetkScriptConfigFilesList.Count ||
                                            XetkCpuTypeFilesList.Count != XetkScriptConfigFilesList.Count;

            retval |= ManageWarningStatus(UniqueStatusId.WarningXetkThreeFileTypesMustBeEqualCount,
                                          Resources.WarningXetkThreeFileTypesMustBeEqualCount,
                                          xetkFilesPresenceConflict);

            return retval;
        }

        /// <summary>
        /// Returns true at the first repeated name among entries whose index is in vars and whose
        /// value is not empty. Names are compared by file name only and case-sensitively, so the
        /// same file in two folders counts as a repeat.
        /// </summary>
        private bool CheckSpecificDuplicateFileNames(List<int> vars, List<string> fileNames)
        {
            var tempList = new List<string>();

            for (int i = 0; i < fileNames.Count; i++)
            {
                if (vars.Contains(i) && !string.IsNullOrEmpty(fileNames[i]))
                {
                    var sanitizedName = Path.GetFileName(fileNames[i]);

                    if (tempList.Contains(sanitizedName))
                    {
                        return true;
                    }

                    tempList.Add(sanitizedName);
                }
            }

            return false;
        }

        /// <summary>
        /// Collects the indices of slots whose device name is empty. It then checks the
        /// description, type and config lists in that order for repeated file names among those
        /// slots, and stops at the first hit.
        /// </summary>
        private bool CheckDuplicateFileNames()
        {
            var relevantDevices = new List<int>();

            if (string.IsNullOrEmpty(XetkDevice1Name)) relevantDevices.Add(0);
            if (string.IsNullOrEmpty(XetkDevice2Name)) relevantDevices.Add(1);
            if (string.IsNullOrEmpty(XetkDevice3Name)) relevantDevices.Add(2);

            if (CheckSpecificDuplicateFileNames(relevantDevices, XetkCpuDescriptionFilesList))
            {
                return true;
            }

            if (CheckSpecificDuplicateFileNames(relevantDevices, XetkCpuTypeFilesList))
            {
                return true;
            }

            if (CheckSpecificDuplicateFileNames(relevantDevices, XetkScriptConfigFilesList))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns at once when XETK scripts are not supported. Otherwise it updates two warnings:
        /// repeated file names among the collected slots, and the same full entry used more than
        /// once within any one list. It returns Ok in every case, because the findings are recorded
        /// only as warnings on the node.
        /// </summary>
        public ConfigurationState CheckXetkFileConflicts()
        {
            var retval = ConfigurationState.Ok;

            if (!LoggerObject.RegistryOption_XetkBinaryScriptSupported)
            {
                return retval;
            }

            var hasDuplicateFileNames = CheckDuplicateFileNames();
            ManageWarningStatus(UniqueStatusId.WarningXetkFileNameDeviceTypeDuplicates, Resources.WarningXetkFileNameDeviceTypeDuplicates, hasDuplicateFileNames);

            // Example: descriptions "a.xml,,a.xml" count a.xml twice and set the flag. Repeated
            // empty entries are ignored.
            var multipleNames = XetkCpuDescriptionFilesList.Any(x => !string.IsNullOrEmpty(x) && XetkCpuDescriptionFilesList.Count(y => x == y) > 1) ||
                                XetkCpuTypeFilesList.Any(x => !string.IsNullOrEmpty(x) && XetkCpuTypeFilesList.Count(y => x == y) > 1) ||
                                XetkScriptConfigFilesList.Any(x => !string.IsNullOrEmpty(x) && XetkScriptConfigFilesList.Count(y => x == y) > 1);

            ManageWarningStatus(UniqueStatusId.WarningXetkFileMultipleUsed, Resources.WarningXetkFileMultipleUsed, multipleNames);

            return retval;
        }

        /// <summary>
        /// Reports the script file and every listed file that is named but not found on disk. Each
        /// list uses one warning id, so every pass through a loop calls ManageWarningStatus again
        /// with that list's id and the current file's message.
        /// </summary>
        public ConfigurationState CheckXetkFiles()
        {
            var retval = ConfigurationState.Ok;

            var fileMissing = LoggerObject.RegistryOption_XetkBinaryScriptSupported && !string.IsNullOrEmpty(XetkScriptFile) && !File.Exists(XetkScriptFile);
            retval |= ManageWarningStatus(UniqueStatusId.WarningXetkScriptDoesNotExist, Resources.WarningXetkScriptFileDoesNotExist, fileMissing);

            foreach (var fileName in XetkCpuDescriptionFilesList)
            {
                fileMissing = LoggerObject.RegistryOption_XetkBinaryScriptSupported && !string.IsNullOrEmpty(fileName) && !File.Exists(fileName);
                retval |= ManageWarningStatus(UniqueStatusId.WarningXetkCpuDescriptionFileMissing, string.Format(Resources.WarningXetkFileMissing, fileName), fileMissing);
            }

            foreach (var fileName in XetkCpuTypeFilesList)
            {
                fileMissing = LoggerObject.RegistryOption_XetkBinaryScriptSupported && !string.IsNullOrEmpty(fileName) && !File.Exists(fileName);
                retval |= ManageWarningStatus(UniqueStatusId.WarningXetkCpuTypeFileMissing, string.Format(Resources.WarningXetkFileMissing, fileName), fileMissing);
            }

            foreach (var fileName in XetkScriptConfigFilesList)
            {
                fileMissing = LoggerObject.RegistryOption_XetkBinaryScriptSupported && !string.IsNullOrEmpty(fileName) && !File.Exists(fileName);
                retval |= ManageWarningStatus(UniqueStatusId.WarningXetkXetkCfgFileMissing, string.Format(Resources.WarningXetkFileMissing, fileName), fileMissing);
            }

            return retval;
        }

        /// <summary>
        /// Clears the XETK warnings first, so a check that no longer applies leaves nothing behind.
        /// It then adds the base checks, the Ethernet membership check for UDP stations and, when a
        /// script file is set, the XETK checks. XetkScriptFile reads as empty whenever the registry
        /// option is off, so in that case the XETK checks are skipped entirely.
        /// </summary>
        public override ConfigurationState CheckConfiguration()
        {
            var retval = ConfigurationState.Ok;

            RemoveXetkPreviousWarnings();

            retval |= base.CheckConfiguration();

            if (MalNode is IMalProtocolXcpUdp)
            { // If the protocol is XCP/UDP then must do this check as well.
                retval |= CheckEthernetDeviceMember(null);
            }

            if (!string.IsNullOrEmpty(XetkScriptFile))
            {
                retval |= CheckXetkDeviceSelections();
                retval |= CheckXetkFileCount();
                CheckXetkFiles();
                retval |= CheckXetkFileConflicts();
                retval |= CheckXetkScriptForLuaByteCode();
            }

            return retval;
        }

        #endregion Public Functions

        /// <summary>
        /// Becomes true once PatchAfterLoad has completed.
        /// </summary>
        public bool PatchingDone { get; private set; } = false;

        #region Private Functions

        /// <summary>
        /// Returns false for the listed DataLogger versions. For any other version it patches only
        /// when the old IdentificationSecondTester parameter still exists. Examples: 19.10.6 gives
        /// false because revision 6 is above 5; 19.10.5 and 20.10.0 check the parameter; any 21.x
        /// gives false.
        /// </summary>
        private bool IdentificationSecondTesterPatchNeeded(int major, int minor, int revision)
        {
            // Check if DataLogger version is greater of minor/equal to 19.10.6 or 20.10.1 or more (they have been branched out)
            if ((major == 19 && minor >= 10 && revision > 5) ||
                (major == 20 && minor >= 10 && revision >= 1) ||
                (major >= 21))
            {
                return false;
            }
            // If "IdentificationSecondTester" param is present, it must be patched
            return MalNode.HasParameterValue("IdentificationSecondTester");
        }

        /// <summary>
        /// Maps the old single flag to the two newer flags. True enables detection on master
        /// commands only, false disables both, and DAQ detection is off either way. The old
        /// parameter is removed afterwards, so a later load does not patch again.
        /// </summary>
        private void PatchIdentificationSecondTester()
        {
            if ((bool)MalNode.ReadParameterValue("IdentificationSecondTester", false))
            {
                MalNode.SetParameter("SecondMasterDetectionCmd", true);
                MalNode.SetParameter("SecondMasterDetectionDaq", false);
            }
            else
            {
                MalNode.SetParameter("SecondMasterDetectionCmd", false);
                MalNode.SetParameter("SecondMasterDetectionDaq", false);
            }
            MalNode.RemoveParameterValue("IdentificationSecondTester");
        }

        /// <summary>
        /// Moves any value in the older single-file parameters to the end of the matching CSV list,
        /// then clears the single-file parameter so a second run finds nothing to move. Example:
        /// description list "a.xml" plus single file "b.xml" becomes "a.xml,b.xml".
        /// </summary>
        private void PatchXetkStrings()
        {
            if (!string.IsNullOrEmpty(XetkCpuDescriptionFile))
            {
                // The getter builds its list from the CSV parameter on each call. Assigning the
                // extended list therefore writes the joined CSV back through the setter.
                XetkCpuDescriptionFilesList = new List<string>(XetkCpuDescriptionFilesList) { XetkCpuDescriptionFile };
                XetkCpuDescriptionFile = string.Empty;
            }

            if (!string.IsNullOrEmpty(XetkCpuTypeFile))
            {
                XetkCpuTypeFilesList = new List<string>(XetkCpuTypeFilesList) { XetkCpuTypeFile };
                XetkCpuTypeFile = string.Empty;
            }

            if (!string.IsNullOrEmpty(XetkScriptConfigFile))
            {
                XetkScriptConfigFilesList = new List<string>(XetkScriptConfigFilesList) { XetkScriptConfigFile };
                XetkScriptConfigFile = string.Empty;
            }
        }

        #endregion Private Functions

        #region IPatchAfterLoad implementation

        /// <summary>
        /// Order matters. The script name and bytecode are refreshed from the script path first,
        /// then the parameters are migrated, and PatchingDone is set last.
        /// </summary>
        public void PatchAfterLoad(int major, int minor, int revision)
        {
            // If the script file no longer exists, the stored name and bytecode are kept
            // unchanged.
            NotificationParameterXetkFile(XetkScriptFile);

            if (IdentificationSecondTesterPatchNeeded(major, minor, revision))
            {
                PatchIdentificationSecondTester();
            }

            PatchXetkStrings();

            PatchingDone = true;
        }

        #endregion IPatchAfterLoad implementation

        /// <summary>
        /// Read-only here. The value is written under this name by PatchIdentificationSecondTester
        /// and exported as second_master_detection_master_com.
        /// </summary>
        public bool SecondMasterDetectionCmd
        {
            get
            {
                // Place a default value to keep backwards compatibility on projects loading ("native" field had no user value)
                return (bool)MalNode.ReadParameterValue("SecondMasterDetectionCmd", true);
            }
        }

        public bool SecondMasterDetectionDaq
        {
            get
            {
                // Place a default value to keep backwards compatibility on projects loading ("native" field had no user value)
                return (bool)MalNode.ReadParameterValue("SecondMasterDetectionDaq", true);
            }
        }

        /// <summary>
        /// Both flags cast MalNode to the XCP interface, which throws for any other node type.
        /// </summary>
        public bool IsEpkCheckEnabled => ((IMalProtocolXcp) MalNode).UseEpk;

        public bool IsSkbCheckEnabled => ((IMalProtocolXcp) MalNode).UseSeedAndKey;

        #region XETK script handling

        public bool XetkBinaryScriptSupported => LoggerObject.RegistryOption_XetkBinaryScriptSupported;

        /// <summary>
        /// Reads as empty and ignores writes while the registry option is off, so checks and export
        /// then treat the script as absent. The other XETK file properties below follow the same
        /// gating pattern.
        /// </summary>
        public string XetkScriptFile
        {
            get
            {
                if (!LoggerObject.RegistryOption_XetkBinaryScriptSupported)
                {
                    return string.Empty;
                }

                return MalNode.ReadParameterValue("xetkFile", string.Empty).ToString();
            }

            set
            {
                if (LoggerObject.RegistryOption_XetkBinaryScriptSupported)
                {
                    MalNode.SetParameter("xetkFile", value);
                }
            }
        }

        /// <summary>
        /// Private setter: the value is derived from the script path in
        /// NotificationParameterXetkFile and is never set directly.
        /// </summary>
        public string XetkScriptName
        {
            get
            {
                if (!LoggerObject.RegistryOption_XetkBinaryScriptSupported)
                {
                    return string.Empty;
                }

                return MalNode.ReadParameterValue("xetkScriptName", string.Empty).ToString();
            }

            private set
            {
                if (LoggerObject.RegistryOption_XetkBinaryScriptSupported)
                {
                    MalNode.SetParameter("xetkScriptName", value);
                }
            }
        }

        /// <summary>
        /// Holds the script's Lua bytecode as base64 and is refreshed together with XetkScriptName.
        /// </summary>
        public string XetkScriptBase64
        {
            get
            {
                if (!LoggerObject.RegistryOption_XetkBinaryScriptSupported)
                {
                    return string.Empty;
                }

                return MalNode.ReadParameterValue("xetkScriptBase64", string.Empty).ToString();
            }

            private set
            {
                if (LoggerObject.RegistryOption_XetkBinaryScriptSupported)
                {
                    MalNode.SetParameter("xetkScriptBase64", value);
                }
            }
        }

        /// <summary>
        /// An empty path clears the derived name and bytecode, and an existing file recomputes
        /// both. A non-empty path to a file that does not exist leaves the previous values in
        /// place.
        /// </summary>
        public void NotificationParameterXetkFile(string newFilePath)
        {
            var scriptFile = newFilePath;

            if (string.IsNullOrEmpty(scriptFile))
            {
                XetkScriptName = string.Empty;
                XetkScriptBase64 = string.Empty;
            }
            else if (File.Exists(scriptFile))
            {
                XetkScriptName = GetScriptName(newFilePath);
                XetkScriptBase64 = Scripts.GetLuaByteCodeAsBase64(scriptFile);
            }
        }

        /// <summary>
        /// Returns the SHA-1 of the bytes as 40 lowercase hex digits with no separators.
        /// </summary>
        private string GetHash(byte[] bytes)
        {
            string hashString;

            using (var sha1 = System.Security.Cryptography.SHA1.Create())
            {
                // BitConverter.ToString produces "AB-CD-..." form, so the dashes are removed and
                // the text is lowercased.
                hashString = BitConverter.ToString(sha1.ComputeHash(bytes)).Replace("-", "").ToLower();
            }

            return hashString;
        }

        /// <summary>
        /// Builds a name from the file name plus a hash of the file's content, so a changed script
        /// gets a new name. It returns empty when the option is off, null for an empty path or a
        /// path with no file name, and empty when reading fails. Example: "my-script.lua" becomes
        /// "my_script_lua_" followed by the 40-digit hash.
        /// </summary>
        private string GetScriptName(string file)
        {
            if (!LoggerObject.RegistryOption_XetkBinaryScriptSupported)
            {
                return string.Empty;
            }

            if (string.IsNullOrEmpty(file))
            {
                return null;
            }

            var fileName = string.Empty;

            try
            {
                fileName = Path.GetFileName(file);

                if (string.IsNullOrEmpty(fileName))
                {
                    return null;
                }

                var hash = GetHash(File.ReadAllBytes(file));
                fileName = $"{fileName}_{hash}";

                fileName = fileName.Replace(".", "_");
                fileName = fileName.Replace("-", "_");
            }
            catch (Exception e)
            {
                // The exception is traced and not rethrown, so a failed read produces an empty
                // name instead of stopping the caller.
                MalNode.TraceInformation(
                    $"{MalNode.MalConfiguration.Name}: Exception: {e.Message}");

                fileName = string.Empty;
            }

            return fileName;
        }

        /// <summary>
        /// Raises an error, not a warning, when the script file exists but GetLuaByteCodeAsBase64
        /// returns an empty string. A missing file is left to CheckXetkFiles.
        /// </summary>
        public ConfigurationState CheckXetkScriptForLuaByteCode()
        {
            var retval = ConfigurationState.Ok;

            var scriptNoByteCodeError = LoggerObject.RegistryOption_XetkBinaryScriptSupported && !string.IsNullOrEmpty(XetkScriptFile) && File.Exists(XetkScriptFile) && string.IsNullOrEmpty(Scripts.GetLuaByteCodeAsBase64(XetkScriptFile));
            retval |= ManageErrorStatus(UniqueStatusId.ErrorXetkScriptDoesNotContainByteCode, Resources.ErrorXetkScriptDoesNotContainByteCode, scriptNoByteCodeError);

            return retval;
        }

        /// <summary>
        /// Exports only the derived script name, never the path. Nothing is written while the
        /// option is off.
        /// </summary>
        public void ExportXetkScriptParameter(DatalogConfigurationWriter iw)
        {
            if (LoggerObject.RegistryOption_XetkBinaryScriptSupported)
            {
                iw.WriteParameter("luascript", XetkScriptName, DatalogParameterType.String);
            }
        }

        /// <summary>
        /// GetSanitizedFilename reads this flag to decide whether the EPK goes into the file-name
        /// prefix.
        /// </summary>
        public bool XetkIncludeEpkInFilename
        {
            get
            {
                if (!LoggerObject.RegistryOption_XetkBinaryScriptSupported)
                {
                    return false;
                }

                return (bool)MalNode.ReadParameterValue("xetkEpkInFilename", false);
            }

            set
            {
                if (LoggerObject.RegistryOption_XetkBinaryScriptSupported)
                {
                    MalNode.SetParameter("xetkEpkInFilename", value);
                }
            }
        }

        /// <summary>
        /// Older single-file parameter. PatchXetkStrings moves its value into the CSV list after a
        /// load and empties it.
        /// </summary>
        public string XetkCpuDescriptionFile
        {
            get
            {
                if (!LoggerObject.RegistryOption_XetkBinaryScriptSupported)
                {
                    return string.Empty;
                }

                return MalNode.ReadParameterValue("xetkFileCpuDesc", string.Empty).ToString();
            }

            set
            {
                if (LoggerObject.RegistryOption_XetkBinaryScriptSupported)
                {
                    MalNode.SetParameter("xetkFileCpuDesc", value);
                }
            }
        }

        public string XetkCpuDescriptionCsvFiles
        {
            get
            {
                if (!LoggerObject.RegistryOption_XetkBinaryScriptSupported)
                {
                    return string.Empty;
                }

                return MalNode.ReadParameterValue("xetkFilesCsvCpuDesc", string.Empty).ToString();
            }

            set
            {
                if (LoggerObject.RegistryOption_XetkBinaryScriptSupported)
                {
                    MalNode.SetParameter("xetkFilesCsvCpuDesc", value);
                }
            }
        }

        /// <summary>
        /// The getter returns a new list on every call, so changes to it are kept only if the list
        /// is assigned back through the setter. An empty parameter gives an empty list, not a list
        /// with one empty entry. Example: "a.xml,,c.xml" gives three entries with an empty middle
        /// one.
        /// </summary>
        public List<string> XetkCpuDescriptionFilesList
        {
            get
            {
                var csvFiles = XetkCpuDescriptionCsvFiles;
                return string.IsNullOrEmpty(csvFiles) ? new List<string>() : csvFiles.Split(new[] { csvSeparator }, StringSplitOptions.None).ToList();
            }

            set
            {
                // Joining a list that holds one empty string gives "", which reads back as zero
                // entries. A single empty slot therefore does not survive a write and read.
                XetkCpuDescriptionCsvFiles = string.Join(csvSeparator, value);
            }
        }

        /// <summary>
        /// Older single-file parameter for the CPU type. It is migrated into XetkCpuTypeFilesList
        /// by PatchXetkStrings.
        /// </summary>
        public string XetkCpuTypeFile
        {
            get
            {
                if (!LoggerObject.RegistryOption_XetkBinaryScriptSupported)
                {
                    return string.Empty;
                }

                return MalNode.ReadParameterValue("xetkFileCpuType", string.Empty).ToString();
            }

            set
            {
                if (LoggerObject.RegistryOption_XetkBinaryScriptSupported)
                {
                    MalNode.SetParameter("xetkFileCpuType", value);
                }
            }
        }

        public string XetkCpuTypeCsvFiles
        {
            get
            {
                if (!LoggerObject.RegistryOption_XetkBinaryScriptSupported)
                {
                    return string.Empty;
                }

                return MalNode.ReadParameterValue("xetkFilesCsvCpuType", string.Empty).ToString();
            }

            set
            {
                if (LoggerObject.RegistryOption_XetkBinaryScriptSupported)
                {
                    MalNode.SetParameter("xetkFilesCsvCpuType", value);
                }
            }
        }

        /// <summary>
        /// Same split and join rules as XetkCpuDescriptionFilesList, stored in xetkFilesCsvCpuType.
        /// </summary>
        public List<string> XetkCpuTypeFilesList
        {
            get
            {
                var csvFiles = XetkCpuTypeCsvFiles;
                return string.IsNullOrEmpty(csvFiles) ? new List<string>() : csvFiles.Split(new[] { csvSeparator }, StringSplitOptions.None).ToList();
            }

            set
            {
                XetkCpuTypeCsvFiles = string.Join(csvSeparator, value);
            }
        }

        // Xetk file is basically the same as configuration file here
        public string XetkScriptConfigFile
        {
            get
            {
                if (!LoggerObject.RegistryOption_XetkBinaryScriptSupported)
                {
                    return string.Empty;
                }

                return MalNode.ReadParameterValue("xetkFileConfig", string.Empty).ToString();
            }

            set
            {
                if (LoggerObject.RegistryOption_XetkBinaryScriptSupported)
                {
                    MalNode.SetParameter("xetkFileConfig", value);
                }
            }
        }

        // Xetk file is basically the same as configuration file here
        public string XetkScriptConfigCsvFiles
        {
            get
            {
                if (!LoggerObject.RegistryOption_XetkBinaryScriptSupported)
                {
                    return string.Empty;
                }

                return MalNode.ReadParameterValue("xetkFilesCsvConfig", string.Empty).ToString();
            }

            set
            {
                if (LoggerObject.RegistryOption_XetkBinaryScriptSupported)
                {
                    MalNode.SetParameter("xetkFilesCsvConfig", value);
                }
            }
        }

        // Xetk file is basically the same as configuration file here
        public List<string> XetkScriptConfigFilesList
        {
            // Same split and join rules as the other two lists, stored in xetkFilesCsvConfig.
            get
            {
                var csvFiles = XetkScriptConfigCsvFiles;
                return string.IsNullOrEmpty(csvFiles) ? new List<string>() : csvFiles.Split(new[] { csvSeparator }, StringSplitOptions.None).ToList();
            }

            set
            {
                XetkScriptConfigCsvFiles = string.Join(csvSeparator, value);
            }
        }

        /// <summary>
        /// Device names are not gated by the registry option and are written with
        /// WriteParameterValue. The dialog sets them instead with SetParameter under a composed
        /// name.
        /// </summary>
        public string XetkDevice1Name
        {
            get
            {
                return MalNode.ReadParameterValue("xetkDevice1Name", string.Empty).ToString();
            }

            set
            {
                MalNode.WriteParameterValue("xetkDevice1Name", value);
            }
        }

        public string XetkDevice2Name
        {
            get
            {
                return MalNode.ReadParameterValue("xetkDevice2Name", string.Empty).ToString();
            }

            set
            {
                MalNode.WriteParameterValue("xetkDevice2Name", value);
            }
        }

        public string XetkDevice3Name
        {
            get
            {
                return MalNode.ReadParameterValue("xetkDevice3Name", string.Empty).ToString();
            }

            set
            {
                MalNode.WriteParameterValue("xetkDevice3Name", value);
            }
        }

        /// <summary>
        /// Builds an export file name from prefixes followed by the base name. The station name,
        /// the EPK and the device name each get a trailing underscore when present. Every character
        /// outside letters, digits, dot, underscore and dash becomes an underscore, and the
        /// original extension is appended. An empty input, or one with no base name, returns empty.
        /// </summary>
        public string GetSanitizedFilename(string fileName,
                                           string epkString = null,
                                           string xetkDeviceName = null,
                                           bool stationNamePrefix = true,
                                           bool epkPrefix = true)
        {
            if ((string.IsNullOrEmpty(fileName)))
            {
                return string.Empty;
            }

            var filename = Path.GetFileNameWithoutExtension(fileName);

            if (string.IsNullOrEmpty(filename))
            {
                return string.Empty;
            }

            // Save filename extension
            var filenameExtension = Path.GetExtension(fileName);

            var prefix = (stationNamePrefix) ? $"{StationName}_" : string.Empty;

            // The EPK is used only when both epkPrefix and XetkIncludeEpkInFilename are true. An
            // explicit epkString takes precedence over the ECU's own EPK, which is read by casting
            // StationNode to IMalEcu.
            var withEpk = (epkPrefix && XetkIncludeEpkInFilename)
                            ? (epkString ?? ((IMalEcu)StationNode).Epk)
                            : string.Empty;
            if (!string.IsNullOrEmpty(withEpk))
            {
                prefix = $"{prefix}{withEpk}_";
            }

            if (!string.IsNullOrEmpty(xetkDeviceName))
            {
                prefix = $"{prefix}{xetkDeviceName}_";
            }

            // Example: station "ECU 1", EPK off, device "D" and file "C:\x\cfg file.xml" give
            // "ECU_1_D_cfg_file.xml". The extension is added after the replacement, so it is never
            // altered.
            var retval = Regex.Replace($"{prefix}{filename}", "[^0-9A-Za-z._-]", "_");
            retval = retval + filenameExtension;

            return retval;
        }

        #endregion XETK script handling

        /// <summary>
        /// Maps the DAQ configuration type code to its export keyword. Any other code adds an
        /// exclamation status to the node and returns an empty string, which DoExport still writes.
        /// The Get...Name methods below follow the same pattern.
        /// </summary>
        public string GetDatalogDaqConfigTypeName()
        {
            switch (((IMalProtocolXcp) MalNode).DaqConfigType)
            {
                case 0:
                    return "static";

                case 1:
                    return "dynamic";

                default:
                {
                    MalNode.AddStatusExclamation(Resources.ErrorNotSupportedDaqConfigType);
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Codes 0 to 3 map to the four identification field keywords; every other code is reported
        /// on the node.
        /// </summary>
        public string GetDatalogIdentificationFieldTypeName()
        {
            switch (((IMalProtocolXcp) MalNode).IdentificationFieldType)
            {
                case 0:
                    return "absolute";

                case 1:
                    return "relative_byte";

                case 2:
                    return "relative_word";

                case 3:
                    return "relative_word_aligned";

                default:
                {
                    MalNode.AddStatusExclamation(Resources.ErrorNotSupportedIdentificationFieldType);
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Maps the timestamp size in bytes: 1, 2 and 4 become byte, word and dword. Any other
        /// size, including 3, is reported as unsupported. DoExport calls this only when the size is
        /// above zero.
        /// </summary>
        public string GetDatalogTimestampSizeName()
        {
            switch (((IMalProtocolXcp) MalNode).TimeStampSize)
            {
                case 1:
                    return "byte";

                case 2:
                    return "word";

                case 4:
                    return "dword";

                default:
                {
                    MalNode.AddStatusExclamation(Resources.ErrorNotSupportedTimestampSize);
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Maps each timestamp unit from 1 ns to 1 s onto its short text form; any other unit is
        /// reported on the node.
        /// </summary>
        public string GetDatalogTimestampResolutionName()
        {
            switch (((IMalProtocolXcp) MalNode).TimeStampResolution)
            {
                case DaqTimestampUnit.DataLink_1ns:
                    return "1ns";

                case DaqTimestampUnit.DataLink_10ns:
                    return "10ns";

                case DaqTimestampUnit.DataLink_100ns:
                    return "100ns";

                case DaqTimestampUnit.DataLink_1us:
                    return "1us";

                case DaqTimestampUnit.DataLink_10us:
                    return "10us";

                case DaqTimestampUnit.DataLink_100us:
                    return "100us";

                case DaqTimestampUnit.DataLink_1ms:
                    return "1ms";

                case DaqTimestampUnit.DataLink_10ms:
                    return "10ms";

                case DaqTimestampUnit.DataLink_100ms:
                    return "100ms";

                case DaqTimestampUnit.DataLink_1s:
                    return "1s";

                default:
                {
                    MalNode.AddStatusExclamation(Resources.ErrorNotSupportedTimestampResolution);
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Codes 0 to 5 map to the optimisation keywords in order; any other code is reported on
        /// the node.
        /// </summary>
        public string GetDatalogOptimizationTypeName()
        {
            switch (((IMalProtocolXcp) MalNode).OptimizationType)
            {
                case 0:
                    return "om_default";

                case 1:
                    return "om_odt_type_16";

                case 2:
                    return "om_odt_type_32";

                case 3:
                    return "om_odt_type_64";

                case 4:
                    return "om_odt_type_alignment";

                case 5:
                    return "om_max_entry_size";

                default:
                {
                    MalNode.AddStatusExclamation(Resources.ErrorNotSupportedOptimizationType);
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Code 2 has no keyword, so it is reported as unsupported along with every other unlisted
        /// code.
        /// </summary>
        public string GetDatalogAddressExtensionTypeName()
        {
            switch (((IMalProtocolXcp) MalNode).AddrExtensionType)
            {
                case 0:
                    return "free";

                case 1:
                    return "fixed_odt";

                case 3:
                    return "fixed_daq";

                default:
                {
                    MalNode.AddStatusExclamation(Resources.ErrorNotSupportedAddressExtensionType);
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Codes 0 to 2 map to none, msb_of_pid and event_packet; any other code is reported on the
        /// node.
        /// </summary>
        public string GetDatalogOverloadIndicationTypeName()
        {
            switch (((IMalProtocolXcp) MalNode).OverloadIndicationType)
            {
                case 0:
                    return "none";

                case 1:
                    return "msb_of_pid";

                case 2:
                    return "event_packet";

                default:
                {
                    MalNode.AddStatusExclamation(Resources.ErrorNotSupportedOverloadIndicationType);
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Maps the FlexRay header format to its keyword. The cast to the FlexRay interface throws
        /// for other node types, so only the FlexRay branch of DoExport calls this.
        /// </summary>
        public string GetDatalogFlexRayHeaderTypeName()
        {
            switch (((IMalProtocolXcpFlexRay) MalNode).HeaderFormat)
            {
                case XcpOnFlexRayHeaderFormatType.XcpOF_Nax:
                    return "nax";

                case XcpOnFlexRayHeaderFormatType.XcpOF_Nax_Fill:
                    return "nax_fill";

                case XcpOnFlexRayHeaderFormatType.XcpOF_Nax_Ctr:
                    return "nax_ctr";

                case XcpOnFlexRayHeaderFormatType.XcpOF_Nax_Fill3:
                    return "nax_fill3";

                case XcpOnFlexRayHeaderFormatType.XcpOF_Nax_Ctr_Fill2:
                    return "nax_ctr_fill2";

                case XcpOnFlexRayHeaderFormatType.XcpOF_Nax_Len:
                    return "nax_len";

                case XcpOnFlexRayHeaderFormatType.XcpOF_Nax_Ctr_Len:
                    return "nax_ctr_len";

                case XcpOnFlexRayHeaderFormatType.XcpOF_Nax_Fill2_Len:
                    return "nax_fill2_len";

                case XcpOnFlexRayHeaderFormatType.XcpOF_Nax_Ctr_Fill_Len:
                    return "nax_ctr_fill_len";

                default:
                {
                    MalNode.AddStatusExclamation(Resources.ErrorNotSupportedOverloadIndicationType);
                    return string.Empty;
                }
            }
        }

        public string GetDatalogFlexRayAlignmentName()
        {
            switch (((IMalProtocolXcpFlexRay) MalNode).PacketAlignment)
            {
                case PacketAlignmentType.Alignment8:
                    return "8";

                case PacketAlignmentType.Alignment16:
                    return "16";

                case PacketAlignmentType.Alignment32:
                    return "32";

                default:
                {
                    MalNode.AddStatusExclamation(Resources.ErrorNotSupportedOverloadIndicationType);
                    return string.Empty;
                }
            }
        }

        #region Export

        /// <summary>
        /// Writes one station block, or nothing when CanExport is false or the node is not XCP. The
        /// order is: name, trigger configuration, DAQ protocol parameters, timeouts, second master
        /// detection, XETK script, DAQ lists, transport layer, seed and key, EPK check, compute
        /// methods. The return value is always an empty string.
        /// </summary>
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport()) return String.Empty;

            var protocol = MalNode as IMalProtocolXcp;

            if (protocol == null) return String.Empty;

            MalNode.SetCurrentOperation(Resources.CurrentOperationExportingXcp);

            iw.WriteOpenTag("station");

            iw.WriteParameter("name", MalNode.ParentMalNode.Name, DatalogParameterType.String);

            DoExportTriggerConfig(iw);

            iw.WriteParameter("use_settings_from_station", MalNode, DatalogParameterType.Bool);
            iw.WriteParameter("daqlistsstartsync", MalNode, DatalogParameterType.Bool);

            iw.WriteParameter("daq_config_type", GetDatalogDaqConfigTypeName(),
                              DatalogParameterType.StringWithoutInvComma);

            iw.WriteParameter("identification_field_type", GetDatalogIdentificationFieldTypeName(),
                              DatalogParameterType.StringWithoutInvComma);

            // Writes one supported_optional_command line per list entry. The packed-mode pair
            // below is appended after these without checking whether the values are already
            // listed.
            foreach (byte cmd in protocol.OptionalCmdList)
            {
                iw.WriteParameter("supported_optional_command", cmd, DatalogParameterType.IntegerHex);
            }

            // For Compatibility enable
            if (EcuDaqListXcp.HasPackedModeConfigured(MalNode))
            {
                    iw.WriteParameter("supported_optional_command", 0xC001, DatalogParameterType.IntegerHex);
                    iw.WriteParameter("supported_optional_command", 0xC002, DatalogParameterType.IntegerHex);
            }

            // A timestamp size of zero means the station has no timestamp, so the fixed, size,
            // resolution and ticks parameters are left out.
            iw.WriteParameter("timestamp_supported", protocol.TimeStampSize > 0, DatalogParameterType.Bool);

            if (protocol.TimeStampSize > 0)
            {
                iw.WriteParameter("timestamp_fixed", protocol.TimeStampFixed, DatalogParameterType.Bool);

                iw.WriteParameter("timestamp_size", GetDatalogTimestampSizeName(),
                                  DatalogParameterType.StringWithoutInvComma);

                iw.WriteParameter("timestamp_resolution", GetDatalogTimestampResolutionName(),
                                  DatalogParameterType.StringWithoutInvComma);

                iw.WriteParameter("timestamp_ticks", protocol.TimeStampTicks, DatalogParameterType.Integer);
            }

            // Resume is reported only when it is both supported and switched on.
            var resumeSupported = ((protocol.ResumeOnSupported) && (protocol.ResumeOn));
            iw.WriteParameter("store_daq_supported", protocol.StoreDaqSupported, DatalogParameterType.Bool);
            iw.WriteParameter("resume_supported", resumeSupported, DatalogParameterType.Bool);

            iw.WriteParameter("optimisation_type", GetDatalogOptimizationTypeName(),
                              DatalogParameterType.StringWithoutInvComma);

            iw.WriteParameter("address_extension", GetDatalogAddressExtensionTypeName(),
                              DatalogParameterType.StringWithoutInvComma);

            iw.WriteParameter("overload_indication", GetDatalogOverloadIndicationTypeName(),
                              DatalogParameterType.StringWithoutInvComma);

            iw.WriteParameter("prescaler_supported", protocol.PrescalerSupported, DatalogParameterType.Bool);
            iw.WriteParameter("pid_off_supported", protocol.PidOffSupported, DatalogParameterType.Bool);
            iw.WriteParameter("min_daq", protocol.MinDaq, DatalogParameterType.Integer);

            // max_daq is left out when it is zero.
            if (protocol.MaxDaq > 0)
            {
                iw.WriteParameter("max_daq", protocol.MaxDaq, DatalogParameterType.Integer);
            }

            iw.WriteParameter("max_odt_entry_size_daq", protocol.MaxOdtEntrySizeDaq, DatalogParameterType.Integer);

            iw.WriteParameter("granularity_odt_entry_size_daq", protocol.GranularityOdtEntrySizeDaq,
                              DatalogParameterType.Integer);

            // Only t1 and t7 carry values from the protocol; t2 to t6 are written as 0.
            iw.WriteParameter("timeout_t1", protocol.CmdTimeout, DatalogParameterType.Integer);
            iw.WriteParameter("timeout_t2", 0, DatalogParameterType.Integer);
            iw.WriteParameter("timeout_t3", 0, DatalogParameterType.Integer);
            iw.WriteParameter("timeout_t4", 0, DatalogParameterType.Integer);
            iw.WriteParameter("timeout_t5", 0, DatalogParameterType.Integer);
            iw.WriteParameter("timeout_t6", 0, DatalogParameterType.Integer);
            iw.WriteParameter("timeout_t7", protocol.WaitTimeAfterError, DatalogParameterType.Integer);

            iw.WriteParameter("second_master_detection_master_com", SecondMasterDetectionCmd, DatalogParameterType.Bool);
            iw.WriteParameter("second_master_detection_daq_running", SecondMasterDetectionDaq, DatalogParameterType.Bool);

            ExportXetkScriptParameter(iw);

            EcuDaqListXcp.DoExportAll(MalNode, iw);

            iw.WriteOpenTag("transportlayer");

            // At most one branch below runs. A node of none of these kinds gets an empty
            // transportlayer block.
            var protocolCan = MalNode as IMalProtocolXcpCan;
            var protocolFlexRay = MalNode as IMalProtocolXcpFlexRay;
            var protocolUdp = MalNode as IMalProtocolXcpUdp; // protocol XCP/UDP

            if (protocolCan != null)
            {
                iw.WriteLine("type=can");
                var connector = GetAncestorWithExtensionType(typeof(ConnectorCan));
                // The channel is referenced either by the connector's name as alias or by its
                // channel number, depending on the system's ReferenceViaAlias setting.
                if (GetSystem().ReferenceViaAlias)
                {
                    iw.WriteParameter("chalias", connector.Name, DatalogParameterType.String);
                }
                else
                {
                    iw.WriteParameter("chnum", ((Connector) connector.Extension).ChannelNumber, DatalogParameterType.Ushort);
                }

                iw.WriteParameter("cro", protocolCan.CanIDMaster, DatalogParameterType.CanId);
                iw.WriteParameter("dto", protocolCan.CanIDSlave, DatalogParameterType.CanId);
                // The top bit of each stored CAN id is exported as the extended-id flag, 1 or 0.
                // The ids themselves are written above with the CanId type.
                iw.WriteParameter("cro_extid", (((protocolCan.CanIDMaster & 0x80000000) == 0x80000000) ? 1 : 0),
                                  DatalogParameterType.Integer);

                iw.WriteParameter("dto_extid", (((protocolCan.CanIDSlave & 0x80000000) == 0x80000000) ? 1 : 0),
                                  DatalogParameterType.Integer);

                var protocolCanFd = MalNode as IMalProtocolXcpCanFd; // else false
                // CAN FD nodes use their FD flag and FD maximum DLC; classic CAN uses its own flag
                // and a fixed maximum DLC of 8.
                var requiredDlc = (protocolCanFd != null) ? protocolCanFd.FdMaxDlcRequired : protocolCan.MaxDlcRequired;
                iw.WriteParameter("max_dlc_required", requiredDlc, DatalogParameterType.Bool);

                if (requiredDlc)
                {
                    var dlc = (protocolCanFd != null) ? protocolCanFd.FdMaxDlc : 8;
                    iw.WriteParameter("max_dlc", dlc, DatalogParameterType.Integer);
                }

                // Check that FDF flag is set
                var fdf = ((protocolCan.CanIDMaster & 0x40000000) == 0x40000000);
                // FDF is taken from the master id only. brs is written only when FDF is set.
                iw.WriteParameter("fdf", fdf, DatalogParameterType.Bool);

                if (fdf)
                {
                    iw.WriteParameter("brs", Brs, DatalogParameterType.Bool);
                }
            }
            else if (protocolFlexRay != null)
            {
                // FlexRay, consider only buffers used for DAQ and provide a LpduId-List
                if (protocolFlexRay.PoolBufferList.Count(
                        x => x.XcpPacketDaq != PacketAssignmentType.Unused) > 0)
                {
                    var connectorFlexRay = GetAncestorWithExtensionType(typeof(ConnectorFlexRay));
                    iw.WriteLine("type=flexray");
                    if (GetSystem().ReferenceViaAlias)
                    {
                        iw.WriteParameter("chalias", connectorFlexRay.Name, DatalogParameterType.String);
                    }
                    else
                    {
                        iw.WriteParameter("chnum", ((Connector) connectorFlexRay.Extension).ChannelNumber, DatalogParameterType.Ushort);
                    }
                    iw.WriteParameter("cro", protocolFlexRay.InitialCommandBuffer.LpduSlotId,
                                      DatalogParameterType.Integer);

                    iw.WriteParameter("dto", protocolFlexRay.InitialCommandResponseOrErrorBuffer.LpduSlotId,
                                      DatalogParameterType.Integer);

                    iw.WriteParameter("nax", protocolFlexRay.Nax, DatalogParameterType.Integer);

                    // The minimum buffer length and minimum buffer id are taken over DAQ buffers
                    // only. Unused buffers still get list entries with slot id 0, so their
                    // positions are filled.
                    var bufferLenMin = Int32.MaxValue;
                    byte idMin = Byte.MaxValue;

                    var idList = new List<Tuple<byte, ushort>>();

                    foreach (var buf in protocolFlexRay.PoolBufferList)
                    {
                        if (buf.XcpPacketDaq != PacketAssignmentType.Unused)
                        {
                            idList.Add(new Tuple<byte, ushort>(buf.BufferId, buf.LpduSlotId));

                            if (buf.BufferLen < bufferLenMin) bufferLenMin = buf.BufferLen;
                            if (buf.BufferId < idMin) idMin = buf.BufferId;
                        }
                        else
                        {
                            idList.Add(new Tuple<byte, ushort>(buf.BufferId, 0));
                        }
                    }

                    // Sorting by buffer id makes the slot ids come out in id order.
                    idList.Sort((x, y) => x.Item1.CompareTo(y.Item1));

                    var currentId = 0;

                    if (idList.Count > 0) currentId = idList[0].Item1;

                    // Gaps between buffer ids are filled with slot_id 0, starting from the lowest
                    // id. Example: buffer 2 on slot 10 and buffer 5 on slot 20 write 10, 0, 0, 20.
                    foreach (var id in idList)
                    {
                        for (var i = currentId; i < id.Item1; i++)
                        {
                            iw.WriteParameter("slot_id", 0, DatalogParameterType.Integer);
                        }

                        iw.WriteParameter("slot_id", id.Item2, DatalogParameterType.Integer);

                        currentId = id.Item1 + 1;
                    }

                    // At least one DAQ buffer exists in this branch, so bufferLenMin and idMin
                    // have always been lowered from their start values by now.
                    iw.WriteParameter("max_flx_len_buf", bufferLenMin, DatalogParameterType.Integer);

                    if (protocolFlexRay.InitialCommandBuffer.BufferLenFixed)
                    {
                        // The fixed command buffer length is written only when that buffer is
                        // marked fixed.
                        iw.WriteParameter("max_flx_len_buf_cmd_fixed", protocolFlexRay.InitialCommandBuffer.BufferLen,
                                          DatalogParameterType.Integer);
                    }

                    iw.WriteParameter("flx_buf", idMin, DatalogParameterType.Integer);

                    iw.WriteParameter("flx_header", GetDatalogFlexRayHeaderTypeName(),
                                      DatalogParameterType.StringWithoutInvComma);

                    iw.WriteParameter("flx_alignment", GetDatalogFlexRayAlignmentName(),
                                      DatalogParameterType.StringWithoutInvComma);
                }
            }
            else if (protocolUdp != null)
            {
                // For UDP, the transport layer holds just the IPv4 destination address and the
                // port.
                iw.WriteLine("type=udp_ip");
                iw.WriteParameter("ip", protocolUdp.DestinationIpAddress, DatalogParameterType.IpV4Addr);
                iw.WriteParameter("port", protocolUdp.DestPort, DatalogParameterType.Integer);
            }

            iw.WriteCloseTag("transportlayer");

            // Seed and key and the EPK check are written after the transport block closes, as part
            // of the station block.
            ExportSeedAndKey(iw, protocol.UseSeedAndKey, protocol.CustomDirectory, protocol.SeedAndKeyFilename);

            // Export EPK check
            DoExportVersionCheck(iw, protocol.UseEpk);

            // Export Compute Methods

            var activeChannels = MalNode.GetActiveChannelList();
            // The compute methods are cleared and rebuilt from this station's active channels
            // before export, so the output reflects only this station's channels.
            ComputeMethodsManager.ClearAllMethods();
            ComputeMethodsManager.Update(activeChannels);
            ComputeMethodsManager.DoExport(iw);

            // END <station/>
            iw.WriteCloseTag("station");

            return String.Empty;
        }

        /// <summary>
        /// Keeps only nodes whose extension is an exportable XCP station. It writes nothing when
        /// none qualify, and otherwise one xcp block holding each station in list order.
        /// </summary>
        public static void DoExportStations(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            var xcpStations = nodes.Where(x => x.Extension is EcuProtocolXcp && ((EcuProtocolXcp)x.Extension).CanExport()).ToList();

            if (xcpStations.Count <= 0) return;

            iw.WriteOpenTag("xcp");

            foreach (var node in xcpStations)
            {
                ((EcuProtocolXcp)node.Extension).DoExport(iw);
            }

            iw.WriteCloseTag("xcp");
        }

        #endregion Export
    }
}
