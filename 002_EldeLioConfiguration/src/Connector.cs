/*
 * Keeps connector names and hardware channel numbers unique among the connectors of a system,
 * assigns free channel numbers (and optionally names) automatically, and keeps external
 * description-file nodes in step with ECU imports. ConnectorList collects the peer connectors
 * through GetAllConnectorNodesOfSystem, and the validation, configuration checks and number search
 * all read it. OnImportStarting records the ECU file paths, the system channels and the XCP nodes
 * whose getId string tracks the ECU Epk. CreateUpdateExternalFiles and
 * SynchronizeGetIdStringOfXcpProtocolNodes later compare against these records, so they only see
 * changes when OnImportStarting ran first.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;

namespace EldeLio
{
    public class Connector : LoggerObject
    {
        /// <summary>
        /// Inclusive bounds for hardware channel numbers, used as the search range when assigning a
        /// free number.
        /// </summary>
        protected enum ChannelNumberLimit : ushort
        {
            Min = 1,
            Max = 60000,
        }

        /// <summary>
        /// When true, ValidationPropertyName accepts a name that another connector already uses;
        /// the check against the PPP connector still applies.
        /// </summary>
        protected bool TemporarilyAllowEqualName = false;

        /// <summary>
        /// Replaced by the system's channel list in OnImportStarting.
        /// </summary>
        protected List<IMalChannel> ChannelsOnImportStarting = new List<IMalChannel>();
        /// <summary>
        /// Maps each ECU of the bus node to its combined source path and A2L file as they were
        /// before the import; CreateUpdateExternalFiles compares this with the ECU's current path.
        /// </summary>
        protected Dictionary<IMalEcu, string> EcusBeforeImportStarting = new Dictionary<IMalEcu, string>();

        /// <summary>
        /// XCP protocol nodes whose getIdIdentifier matched their parent ECU's Epk when the import
        /// started; null until OnImportStarting runs.
        /// </summary>
        protected List<IMalNode> XcpUpdateGetId;

        /// <summary>
        /// Persisted flag, false by default; while true, GetNextAvailableChannelNumber does not
        /// treat this connector's number as taken. Both auto-assign methods clear it once a number
        /// is set.
        /// </summary>
        public bool InitializeChannelNumber
        {
            get { return (bool)MalNode.ReadParameterValue("InitializeChannelNumber", false); }
            set { MalNode.WriteParameterValue("InitializeChannelNumber", value); }
        }

        /// <summary>
        /// The channel number before the pending change, captured after load and again in each
        /// ValidationParameterNum call.
        /// </summary>
        public UInt16 PreviousChannelNumber
        {
            get;
            private set;
        }

        /// <summary>
        /// Stored in the "num" parameter; 1 when the parameter is absent.
        /// </summary>
        public UInt16 ChannelNumber
        {
            get { return (UInt16)MalNode.ReadParameterValue("num", (UInt16)1); }
            set { MalNode.WriteParameterValue("num", value); }
        }

        /// <summary>
        /// Defaults to true; a connector reporting false is skipped by the uniqueness check and by
        /// both auto-assign methods.
        /// </summary>
        public Boolean SupportsChannelNumber
        {
            get { return (bool)MalNode.ReadParameterValue("supportsHardwareChannelNumber", true); }
        }

        protected List<IMalNode> ConnectorList
        {
            get
            {
                // GetAllConnectorNodesOfSystem builds a new list on each call, so adding siblings
                // and self below does not affect other callers.
                List<IMalNode> connectorList = Connector.GetAllConnectorNodesOfSystem(MalNode.MalSystem);

                if ((MalNode.TypeName == "ConnectorCanFdPlp") ||
                    (MalNode.TypeName == "ConnectorEthPlp") ||
                    (MalNode.TypeName == "ConnectorFlexRayPlp") ||
                    (MalNode.TypeName == "ConnectorLinPlp")
                    )
                {
                    // A physical connector does count for hardware channel number uniqueness
                    // and is not allowed to have the same name of one of it's plp satellite connectors
                    foreach (IMalNode child in MalNode.ParentMalNode.ChildMalNodeList)
                    {
                        // Contains prevents a sibling that is already a system connector from
                        // being counted twice in the name and number counts.
                        if (!connectorList.Contains(child))
                        {
                            connectorList.Add(child);
                        }
                    }
                }

                // Always includes this node, so the counting checks see it even when the system
                // search missed it (for example when MalSystem is null and the list starts empty).
                if (!connectorList.Contains(MalNode))
                {
                    connectorList.Add(MalNode);
                }

                return connectorList;
            }
        }

        // -----------------------------------------------------
        // Utility
        // -----------------------------------------------------
        public static List<IMalNode> GetAllConnectorNodesOfSystem(IMalSystem malSystem)
        {
            // A null system yields an empty list instead of an exception.
            if (malSystem == null)
            {
                return new List<IMalNode>();
            }

            // Find standard connector nodes under system
            List<IMalNode> systemChilds = malSystem.ChildMalNodeList.Where(x => x.Extension is Connector).ToList();

            // Find EthFeature nodes below station and an additional connector level
            List<IMalNode> systemChildChilds = systemChilds
                .Where(x => x.Extension is ConnectorEthFeature || x.Extension is ConnectorEthInternal)
                .SelectMany(feature => feature.ChildMalNodeList)
                .SelectMany(satellite => satellite.ChildMalNodeList)
                .Where(satelliteChild => satelliteChild.Extension is Connector)
                .ToList();

            // Find cEth satellite nodes below one additional connector level
            List<IMalNode> systemChildChildChilds = systemChilds
                .Where(x => x.Extension is ConnectorEth)
                .SelectMany(feature => feature.ChildMalNodeList)
                .Where(subChild => subChild.Extension is Connector)
                .ToList();

            // Final order: direct connector children; then connectors two levels below EthFeature
            // or EthInternal connectors (feature, satellite, connector); then connectors one level
            // below ConnectorEth connectors; then the PLP connector types found by type name.
            systemChilds.AddRange(systemChildChilds);
            systemChilds.AddRange(systemChildChildChilds);

            systemChilds.AddRange(malSystem.GetChildListOfType("ConnectorCanFdPlp"));
            systemChilds.AddRange(malSystem.GetChildListOfType("ConnectorEthPlp"));
            systemChilds.AddRange(malSystem.GetChildListOfType("ConnectorFlexRayPlp"));
            systemChilds.AddRange(malSystem.GetChildListOfType("ConnectorLinPlp"));

            return systemChilds;
        }

        /// <summary>
        /// Gathers every child node implementing ISignalEngineStation below every connector that
        /// GetAllConnectorNodesOfSystem returns.
        /// </summary>
        public static List<IMalNode> GetAllISignalEngineStationNodesOfSystem(IMalSystem malSystem)
        {
            if (malSystem == null)
            {
                return new List<IMalNode>();
            }

            List<IMalNode> stations = new List<IMalNode>();
            foreach (IMalNode connector in Connector.GetAllConnectorNodesOfSystem(malSystem))
            {
                // Connectors whose extension is not a LoggerObject contribute nothing.
                LoggerObject loggerObject = connector.Extension as LoggerObject;
                if (loggerObject != null)
                {
                    stations.AddRange(loggerObject.GetChildNodesByInterfaceType(typeof(ISignalEngineStation)));
                }
            }
            
            return stations;
        }
                

        // -----------------------------------------------------
        // Events
        // -----------------------------------------------------
        public override void InitAfterUserCreate()
        {
            base.InitAfterUserCreate();

            // The statistic child is only added when a node is created by the user, not when it is
            // loaded.
            if (this.HiddenOption_AutoCreateStatisticNodes)
            {
                MalNode.AddComponent("InternalBusStatistic");
            }
        }

        public override void InitAfterLoad()
        {
            base.InitAfterLoad();

            // Seeds the previous number with the loaded value, so it is meaningful before any
            // edit.
            PreviousChannelNumber = ChannelNumber;
        }

        // -----------------------------------------------------
        // Notifications/validations
        // -----------------------------------------------------
        public override void CleanupBeforeUserDelete()
        {
            // Children are cleaned up before the base cleanup of this node runs.
            CleanupBeforeUserDeleteForChildren();

            base.CleanupBeforeUserDelete();
        }

        /// <summary>
        /// Returns an error text to reject the name; otherwise the base validation decides.
        /// </summary>
        public override string ValidationPropertyName(string newName)
        {
            // name uniqueness
            bool conflictingNameFound = ConnectorList.Any(x => x != this.MalNode && x.Name == newName);
            // The conflict search excludes this node, so keeping the current name does not count
            // as a clash.
            if (!TemporarilyAllowEqualName && conflictingNameFound)
            {
                return Configuration.Properties.Resources.ErrorNotAllowedEqualNames;
            }
            // The first ConnectorPpp child of the system also reserves its name, regardless of
            // TemporarilyAllowEqualName.
            var pppConnector = MalNode.MalSystem.GetFirstChildOfType("ConnectorPpp", false);
            if (pppConnector != null && pppConnector.Name == newName)
            {
                return Configuration.Properties.Resources.ErrorNotAllowedEqualNames;
            }

            // base checks
            return base.ValidationPropertyName(newName);
        }

        /// <summary>
        /// Accepts any number (empty string means valid) and only records the current value; for
        /// example, changing from 3 to 5 leaves PreviousChannelNumber at 3 for
        /// NotificationParameterNum overrides.
        /// </summary>
        public string ValidationParameterNum(UInt16 newNum)
        {
            PreviousChannelNumber = ChannelNumber;

            return string.Empty;
        }

        public virtual void NotificationParameterNum(UInt16 newNum)
        {
        }

        /// <summary>
        /// Removes the external file entry of an ECU that is being removed, unless another ECU on
        /// the same bus still refers to the same source path and A2L file.
        /// </summary>
        public static void RemoveEcuFromExternalFiles(IMalNode ecuNode)
        {
            if (!((LoggerObject)ecuNode.Extension).Option_CreateSyncExtFilesOnDbImport)
            {
                return;
            }

            // Nothing happens when the ECU has no Connector ancestor.
            IMalNode connector = ((LoggerObject)ecuNode.Extension).GetAncestorWithExtensionType(typeof(Connector));
            if (connector == null)
            {
                return;
            }
            List<IMalNode> extFiles = new List<IMalNode>();
            IMalNode extFilesNode = connector.GetFirstChildOfType("ExternalFiles", false);
            if (extFilesNode != null)
            {
                extFiles = extFilesNode.ChildMalNodeList.Where(x => x.Extension is ExternalFile).ToList();
            }

            List<IMalNode> busEcuNodes = new List<IMalNode>();
            IMalNode busNode = connector.ChildMalNodeList.Find(x => x.Extension is EcuConfiguration || x.Extension is FlexRayEcuConfiguration || x.Extension is LinEcuConfiguration);
            if (busNode != null)
            {
                busEcuNodes = busNode.ChildMalNodeList.Where(x => x is IMalEcu).ToList();
            }

            // Matches the external file by the ECU's combined source path and A2L file name.
            IMalNode externalFile = extFiles.Find(x => ((ExternalFile)x.Extension).FileLocation == Path.Combine(((IMalEcu)ecuNode).SourcePath, ((IMalEcu)ecuNode).A2LFile));
            // The entry is kept if any other ECU on the bus shares both the source path and the
            // A2L file.
            if (externalFile != null && !(busEcuNodes.Any(x => x != ecuNode && ((IMalEcu)x).SourcePath == ((IMalEcu)ecuNode).SourcePath && ((IMalEcu)x).A2LFile == ((IMalEcu)ecuNode).A2LFile)))
            {
                externalFile.ParentMalNode.RemoveComponent(externalFile);
            }
        }

        [ExcludeFromCodeCoverage]
        public void OnImportStarting(object sender, ImportStartingEventArgs args)
        {
            // Snapshot step before an import. The ECU map is cleared and refilled only when a bus
            // configuration node exists.
            IMalNode busNode = MalNode.ChildMalNodeList.Find(x => x.Extension is EcuConfiguration || x.Extension is FlexRayEcuConfiguration || x.Extension is LinEcuConfiguration);
            if (busNode != null)
            {
                EcusBeforeImportStarting.Clear();
                foreach (IMalEcu ecu in busNode.ChildMalNodeList.Cast<IMalEcu>())
                {
                    this.EcusBeforeImportStarting.Add(ecu, Path.Combine(ecu.SourcePath, ecu.A2LFile));
                }
            }

            ChannelsOnImportStarting = MalNode.MalSystem.GetChannelList();

            // Kept so that SynchronizeGetIdStringOfXcpProtocolNodes can carry the new Epk into
            // these nodes after the import.
            this.XcpUpdateGetId = this.CreateListOfXcpProtocolNodesWhosGetIdStringShouldBeSynchronized();

            Logger tmp = GetSystem();
            if (tmp != null)
            {
                // Marks the owning logger as importing.
                tmp.ImportInProgress = true;
            }
        }

        [ExcludeFromCodeCoverage]
        protected List<IMalNode> CreateListOfXcpProtocolNodesWhosGetIdStringShouldBeSynchronized()
        {
            // Selects the XCP nodes whose getId string equals their parent ECU's Epk; nodes
            // holding a different value are left out and keep it later.
            List<IMalNode> xcpUpdateGetId = new List<IMalNode>();
            foreach (IMalNode xcp in GetChildNodesByExtensionType(typeof(EcuProtocolXcp)).ToList())
            {
                // Assumes each XCP node's parent is an IMalEcu.
                if (xcp.ReadParameterValue("getIdIdentifier", string.Empty).ToString() == ((IMalEcu)xcp.ParentMalNode).Epk)
                {
                    xcpUpdateGetId.Add(xcp);
                }
            }
            return xcpUpdateGetId;
        }

        [ExcludeFromCodeCoverage]
        protected void SynchronizeGetIdStringOfXcpProtocolNodes(List<IMalNode> xcpUpdateGetId)
        {
            // Writes the parent ECU's current Epk into every XCP node that was recorded at import
            // start; membership is tested by reference.
            foreach (IMalNode xcp in GetChildNodesByExtensionType(typeof(EcuProtocolXcp)).ToList())
            {
                if (xcpUpdateGetId.Find(x => x == xcp) != null)
                {
                    xcp.SetParameter("getIdIdentifier", ((IMalEcu)xcp.ParentMalNode).Epk);
                }
            }
        }

        /// <summary>
        /// The count includes this node, so more than one match means another connector shares the
        /// name.
        /// </summary>
        public ConfigurationState CheckConnectorNameUnique()
        {
            int conflictMask = 0;
            // name uniqueness
            bool isNotUniqueName = ConnectorList.Count(x => x.Name == MalNode.Name) > 1;
            // ManageErrorStatus records or clears the error for this status id and returns the
            // state, which is folded into the mask.
            conflictMask |= (int)this.ManageErrorStatus(LoggerObject.UniqueStatusId.ErrorNotAllowedEqualNames, Configuration.Properties.Resources.ErrorNotAllowedEqualNames, isNotUniqueName);

            return (ConfigurationState)conflictMask;
        }

        public ConfigurationState CheckChannelNumberUnique()
        {
            var notUsedCorrectly = ConfigurationState.Ok;
            if (!SupportsChannelNumber)
            {
                return notUsedCorrectly; // unique
            }

            // Connectors without IBusType get an empty bus type and only match other nodes with an
            // empty bus type.
            string bustype = this.MalNode.Extension is IBusType ? ((IBusType) this.MalNode.Extension).BusType : string.Empty;

            List<IMalNode> connectorList = ConnectorList;

            // Peers with the same node class always compete for numbers; nodes of other classes
            // compete only when they report the same bus type.
            List<IMalNode> pplConnectorList = connectorList.Where(x => x.GetType() == this.MalNode.GetType()).ToList();
            List<IMalNode> mlConnectorList = connectorList.Where(x => x.GetType() != this.MalNode.GetType() && x.Extension is IBusType && ((IBusType) x.Extension).BusType == bustype).ToList();
            List<IMalNode> subConnectorList = new List<IMalNode>();

            subConnectorList.AddRange(pplConnectorList);
            subConnectorList.AddRange(mlConnectorList);
            
            // Only active connectors that support channel numbers are counted, this one included;
            // for example, two active CAN connectors both using number 2 give a count of 2 and
            // raise the error.
            bool isNotUniqueChannelNumber = subConnectorList.Where(x => x.Active).Count(x => ((Connector)x.Extension).SupportsChannelNumber && ((Connector)x.Extension).ChannelNumber == ChannelNumber) > 1;
            notUsedCorrectly |= this.ManageErrorStatus(LoggerObject.UniqueStatusId.ErrorChannelNumberAlreadyAssigned, Configuration.Properties.Resources.ErrorChannelNumberAlreadyAssigned, isNotUniqueChannelNumber);

            return notUsedCorrectly;
        }

        public override ConfigurationState CheckConfiguration()
        {
            ConfigurationState notUsedCorrectly = ConfigurationState.Ok;

            // The states are OR-combined, so any failing check marks the result.
            notUsedCorrectly |= CheckConnectorNameUnique();
            notUsedCorrectly |= CheckChannelNumberUnique();

            IBusCheckConfiguration busCheckConfiguration = this as IBusCheckConfiguration;
            if (busCheckConfiguration != null)
            {
                notUsedCorrectly |= busCheckConfiguration.CheckBusCheckTriggerConfiguration();
            }

            return notUsedCorrectly;
        }

        /// <summary>
        /// Sets the lowest free number and clears InitializeChannelNumber; nothing changes when no
        /// number is free.
        /// </summary>
        protected void AutoAssignChannelNumber(bool useDefaultNumAsMin = false)
        {
            if (!SupportsChannelNumber)
            {
                return;
            }

            ushort minNumber = (ushort)ChannelNumberLimit.Min;
            // Starting the search at the current number keeps it if it is free, instead of moving
            // to a lower gap.
            if (useDefaultNumAsMin)
            {
                // After import has changed deserialized channel number,
                // search first for channel numbers that are not already 
                // equal to the the deserialized ones.
                minNumber = ChannelNumber;
            }

            int nextChannelNumber = GetNextAvailableChannelNumber(minNumber);

            // -1 means every number from minNum to Max is taken.
            if (nextChannelNumber >= 0)
            {
                ChannelNumber = (ushort) nextChannelNumber;
                InitializeChannelNumber = false;
            }
        }

        /// <summary>
        /// Returns the lowest number from minNum to Max that no competing connector holds, or -1.
        /// </summary>
        private int GetNextAvailableChannelNumber(ushort minNum)
        {
            string bustype = this.MalNode.Extension is IBusType
                ? ((IBusType) this.MalNode.Extension).BusType
                : string.Empty;
            
            List<IMalNode> haystack = ConnectorList;
            // add all external connectors of the current station
            if (this.MalNode.ParentExtension is SatelliteInterfaceBase)
            {
                foreach (IMalNode node in MalNode.ParentMalNode.ChildMalNodeList.Where(x => x.Extension is Connector))
                {
                    if (!haystack.Contains(node))
                    {
                        haystack.Add(node);
                    }
                }
            }

            List<IMalNode> pplConnectorList = haystack.Where(x => x.GetType() == this.MalNode.GetType()).ToList();
            List<IMalNode> mlConnectorList = haystack.Where(x => x.GetType() != this.MalNode.GetType() && x.Extension is IBusType && ((IBusType) x.Extension).BusType == bustype).ToList();
            
            List<IMalNode> searchHaystack = new List<IMalNode>();

            searchHaystack.AddRange(pplConnectorList);
            searchHaystack.AddRange(mlConnectorList);

            // Max is 60000, below the ushort limit, so the increment cannot wrap around and the
            // loop ends.
            for (ushort channelNumber = minNum;
                channelNumber <= (ushort) ChannelNumberLimit.Max;
                channelNumber++)
            {
                // A number is taken only by a connector that supports numbers, holds it, and is
                // not flagged for initialization; this connector is in the list too, so its own
                // number counts unless its flag is set. With minNum 1 and peers holding 1 and 3,
                // the result is 2.
                if (!searchHaystack.Any(x => (((Connector) x.Extension).SupportsChannelNumber &&
                                      ((Connector) x.Extension).ChannelNumber == channelNumber &&
                                      !((Connector) x.Extension).InitializeChannelNumber)))
                {
                    return channelNumber;
                }
            }
            return -1;
        }

        /// <summary>
        /// Searches for a number whose derived name "&lt;current name&gt; &lt;number&gt;" is also
        /// free, then sets both and clears InitializeChannelNumber.
        /// </summary>
        protected void AutoAssignChannelNumberAndName()
        {
            if (!SupportsChannelNumber)
            {
                return;
            }

            ushort alwaysCheckAllNumbersStartingWithMin = (ushort)ChannelNumberLimit.Min;
            while (alwaysCheckAllNumbersStartingWithMin < (UInt16)ChannelNumberLimit.Max)
            {
                int nextChannelNumber = GetNextAvailableChannelNumber(alwaysCheckAllNumbersStartingWithMin);

                // Also catches -1, when no free number remains at or above the start.
                if (nextChannelNumber < alwaysCheckAllNumbersStartingWithMin)
                {
                    return;
                }

                // The number is padded to at least two digits: name "CAN" with 3 gives "CAN 03",
                // with 123 gives "CAN 123".
                string newName = string.Format("{0} {1:00}", this.MalNode.Name, nextChannelNumber);

                if (ConnectorList.Any(x => x != this.MalNode && x.Name == newName))
                {
                    // The name is taken, so the search restarts just above this number; later
                    // numbers are still checked against occupancy.
                    alwaysCheckAllNumbersStartingWithMin = (ushort)(nextChannelNumber + 1);
                    continue;
                }

                this.MalNode.Name = newName;
                ChannelNumber = (ushort)nextChannelNumber;
                InitializeChannelNumber = false;
                return;
            }
        }

        /// <summary>
        /// Updates the external file entries after an import: first it follows ECU files whose path
        /// changed since OnImportStarting, then it updates or adds an entry for each ECU on the
        /// bus, then it removes entries whose location is listed twice.
        /// </summary>
        protected void CreateUpdateExternalFiles(string descriptionFile)
        {
            if (!Option_CreateSyncExtFilesOnDbImport)
            {
                return;
            }

            List<IMalNode> extFiles = new List<IMalNode>();
            IMalNode extFilesNode = MalNode.GetFirstChildOfType("ExternalFiles", false);
            
            if (extFilesNode != null)
            {
                extFiles = extFilesNode.ChildMalNodeList.Where(x => x.Extension is ExternalFile).ToList();
            }

            List<IMalNode> busEcuNodes = new List<IMalNode>();
            IMalNode busNode = MalNode.ChildMalNodeList.Find(x => x.Extension is EcuConfiguration || x.Extension is FlexRayEcuConfiguration || x.Extension is LinEcuConfiguration);
            
            if (busNode != null)
            {
                busEcuNodes = busNode.ChildMalNodeList.Where(x => x is IMalEcu).ToList();
            }

            // Moves an entry from the ECU's old path to its new path and renames the node after
            // the A2L file; this step needs the snapshot from OnImportStarting.
            if (extFiles.Count > 0)
            {
                foreach (KeyValuePair<IMalEcu, string> ecu in EcusBeforeImportStarting)
                {
                    string currentEcuA2L = Path.Combine(ecu.Key.SourcePath, ecu.Key.A2LFile);
                    if (currentEcuA2L != ecu.Value)
                    {
                        IMalNode externalFile = extFiles.Find(x => ((ExternalFile)x.Extension).FileLocation == ecu.Value);
                        if (externalFile != null)
                        {
                            ((ExternalFile)externalFile.Extension).FileLocation = currentEcuA2L;
                            externalFile.Name = ecu.Key.A2LFile;
                        }
                    }
                }
            }

            foreach (IMalNode busEcu in busEcuNodes)
            {
                // Matches by file name only, ignoring the folder; a match is pointed at
                // descriptionFile and marked as updated.
                IMalNode externalFile = extFiles.Find(x => Path.GetFileName(((ExternalFile)x.Extension).FileLocation) == Path.GetFileName(descriptionFile));
                if (externalFile != null)
                {
                    ((ExternalFile)externalFile.Extension).FileLocation = descriptionFile;
                    ((ExternalFile)externalFile.Extension).FileUpdated = true;
                }
                else
                {
                    string externalFileTypeName = string.Empty;
                    string fileExtension = Path.GetExtension(((IMalEcu)busEcu).A2LFile);
                    if (!string.IsNullOrEmpty(fileExtension))
                    {
                        // The entry type follows the ECU's A2L file extension, compared without
                        // regard to case; unknown extensions create nothing.
                        switch (fileExtension.ToUpperInvariant())
                        {
                            case ".ARXML":
                                externalFileTypeName = "ExternalFileAUTOSAR";
                                break;
                            case ".DBC":
                                externalFileTypeName = "ExternalFileCANdb";
                                break;
                            case ".LDF":
                                externalFileTypeName = "ExternalFileLDF";
                                break;
                            case ".XML":
                                // An XML file becomes a FIBEX entry only when the ECU has no UDS
                                // protocol child.
                                if (busEcu.ChildMalNodeList.All(x => !(x is IMalProtocolUds)))
                                {
                                    externalFileTypeName = "ExternalFileFIBEX";
                                }
                                break;
                            default:
                                break;
                        }
                        if (!string.IsNullOrEmpty(externalFileTypeName))
                        {
                            // The ExternalFiles container is created on demand; if it cannot be
                            // created, the method returns and skips the duplicate cleanup.
                            if (extFilesNode == null)
                            {
                                extFilesNode = MalNode.ChildMalNodeList.Find(x => x.TypeName == "ExternalFiles");
                                if (extFilesNode == null)
                                {
                                    extFilesNode = MalNode.AddComponent("ExternalFiles");
                                }
                                if (extFilesNode == null)
                                {
                                    return;
                                }
                            }

                            IMalNode newExtFile = extFilesNode.AddComponent(externalFileTypeName);
                            if (newExtFile != null)
                            {
                                ((ExternalFile)newExtFile.Extension).FileLocation = Path.Combine(((IMalEcu)busEcu).SourcePath, ((IMalEcu)busEcu).A2LFile);
                            }
                        }
                    }
                }
            }

            // check for duplicates
            if (extFilesNode != null)
            {
                // HashSet.Add returns false for a location already seen, so the first entry of
                // each location is kept and later ones are removed.
                var set = new HashSet<string>();
                // consider list is modified by query
                foreach (IMalNode duplicateNode in extFilesNode.ChildMalNodeList.Select(x => x.Extension).OfType<ExternalFile>().Where(o => !set.Add(o.FileLocation)).Select(o => o.MalNode).ToList())
                {
                    // The removal set was copied into a list first because removing nodes changes
                    // the child list being queried.
                    extFilesNode.RemoveComponent(duplicateNode);
                }
            }
        }
    }
}
