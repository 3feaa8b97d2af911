/*
 * Configures a trace method whose child channels link to the bus and Ethernet connectors of its
 * system, and writes the trace to the logger configuration. On creation or load, custom links are
 * set up; GetLinkTypeName decides which connectors qualify and which channel type each link
 * creates. GetConnectorLinkIndex numbers linked channels by connector type. CheckConfiguration
 * combines the name, trigger and link warnings. The parent file-format node sets the file format,
 * which optional flags are written and whether the trace exports at all. DoExport writes a full
 * trace element, while the static sub-config export writes only the selected channels and triggers
 * of traces that are not selected themselves.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System;
using System.Linq;
using EldeLio.Configuration.Properties;


namespace EldeLio
{
    public class BusTraceBase : DatasetMethodMasterBase, ITriggerConfiguration, IMethod
    {
        #region " Methoden "

        /// <summary>
        /// On user creation the name is adjusted first, then the single connector link is
        /// initialised, and the custom channel links are added last.
        /// </summary>
        public override void InitAfterUserCreate()
        {
            this.ModifyName(LoggerObject.NodeSearchMode.Methods);

            // Link auf ein Connector-Child erstellen
            CustomLinkSingle.TargetLinkInitAfterUserCreate(MalNode);

            AddCustomLinks();
        }

        /// <summary>
        /// ID filters are initialised last, after the connector link has been restored and the
        /// custom links synced.
        /// </summary>
        public override void InitAfterLoad()
        {
            CustomLinkSingle.TargetLinkInitAfterLoad(MalNode);
            SyncCustomLinks();
            InitIdFilters();
        }

        private void InitIdFilters()
        {
            // ID filters sit two levels down, as children of the trace's channel nodes, so the
            // grandchildren are flattened and then filtered by extension type.
            foreach (var idFilterNode in this.MalNode.ChildMalNodeList.SelectMany(x => x.ChildMalNodeList)
                .Where(y => y.Extension is BusTraceChannelIdFilter))
            {
                ((BusTraceChannelIdFilter)idFilterNode.Extension).InitAfterParentInit();
            }
        }

        /// <summary>
        /// Returns the channel type to create for a link to the given connector; an empty string
        /// means the connector cannot be linked, which GetLinkTargetNodes relies on as its filter.
        /// </summary>
        public string GetLinkTypeName(IMalNode linkTargetNode)
        {
            if (linkTargetNode.Extension is ConnectorBus)
            {
                return "BusTraceChannel";
            }
            if (linkTargetNode.Extension is ConnectorEthFeature)
            {
                // Feature Ethernet connectors are linkable only in the two listed logger system
                // types; in any other system the empty result excludes them.
                if (MalNode.MalSystem.TypeName == "SystemLoggerBarros" || MalNode.MalSystem.TypeName == "SystemLoggerBarros20")
                {
                    return "EthTraceChannel";
                }
                else
                {
                    return string.Empty;
                }
            }
            if (linkTargetNode.Extension is ConnectorEth)
            {
                return "EthTraceChannel";
            }
            return string.Empty;
        }

        public System.Collections.Generic.List<IMalNode> GetLinkTargetNodes()
        {
            // Keeps every connector of this system for which GetLinkTypeName yields a non-empty
            // channel type.
            return Connector.GetAllConnectorNodesOfSystem(MalNode.MalSystem).Where(x => !string.IsNullOrEmpty(GetLinkTypeName(x))).ToList();
        }
    
        public void InitCustomLinkData(IMalNode linkTargetNode, IMalNode linkNode)
        {
            // The connector number defaults to 1 when the connector has no num parameter, and the
            // same value seeds both chnum and chnum_mapped.
            ushort number = (ushort)(linkTargetNode.ReadParameterValue("num", (ushort)1));
            linkNode.SetParameter("chnum", number);
            linkNode.SetParameter("chnum_mapped", number);
            // The cast requires the connector's extension to implement IBusType, otherwise an
            // InvalidCastException is thrown.
            linkNode.SetParameter("_BusType", ((IBusType)linkTargetNode.Extension).BusType);
        }

        public int GetCustomLinkIndex(IMalNode linkTargetNode, IMalNode linkNode)
        {
            // The index depends only on the link node and its siblings; the target connector is
            // not consulted.
            return GetConnectorLinkIndex(linkNode);
        }

        public string GetCustomLinkTargetTypeNameParameter(IMalNode linkNode)
        {
            return "LinkedConnectorTypeName";
        }

        public ConfigurationState CheckStateOfCustomLinks()
        {
            ConfigurationState state = ConfigurationState.Ok;

            // True when no child is both active and link-active, including when there are no
            // children; because && short-circuits, only active children have their extension cast
            // to TraceChannelBase.
            bool checkResult = !MalNode.ChildMalNodeList.Any(link => (link.Active && ((TraceChannelBase)link.Extension).LinkActive));
            state |= ManageWarningStatus(UniqueStatusId.WarningAtLeastOneChannelMustBeSetActive, Resources.WarningAtLeastOneChannelMustBeSetActive, checkResult);

            // Warns when any child is link-active but itself inactive; both warnings are passed to
            // ManageWarningStatus on every check, whatever the other result.
            bool checkResult2 = MalNode.ChildMalNodeList.Any(link => (!link.Active && ((TraceChannelBase)link.Extension).LinkActive));
            state |= ManageWarningStatus(UniqueStatusId.WarningTracedChannelInactive, Resources.WarningTracedChannelInactive, checkResult2);

            return state;
        }

        public static int GetConnectorLinkIndex(IMalNode linkNode)
        {
            // Fixed ordering of connector types; a link's index counts the siblings whose type
            // comes at or before its own type in this list.
            string[] typeNames = new string[] {
                "ConnectorCan",
                "ConnectorCanFd",
                "ConnectorCanFdPlp",
                "ConnectorCanVirtual",
                "ConnectorLin",
                "ConnectorLinPlp",
                "ConnectorFlexRay",
                "ConnectorFlexRayPlp",
                "ConnectorEthFront",
                "ConnectorEthInternal",
                "ConnectorEthOpenAbk",
                "ConnectorEthManual",
                "ConnectorEthPlp",
                "ConnectorEthFeature"
            };
            // Builds the prefix of the list up to and including the link's own type; an empty or
            // unlisted type leaves the whole list in the prefix.
            int index = 0;
            System.Collections.Generic.List<string> typeNamesSearch = new System.Collections.Generic.List<string>();
            string nodeTypeName = ((string)linkNode.ReadParameterValue("LinkedConnectorTypeName", string.Empty)).ToString();
            foreach (string typeName in typeNames)
            {
                typeNamesSearch.Add(typeName);
                if (nodeTypeName.Equals(typeName))
                {
                    break;
                }
            }
            // Counts the other siblings whose type lies in the prefix; for example, a ConnectorLin
            // link with siblings ConnectorCan, ConnectorCan, ConnectorLin and ConnectorFlexRay
            // gets index 3, because siblings of the same type count whatever their order.
            foreach (IMalNode node in linkNode.ParentMalNode.ChildMalNodeList)
            {
                if (node != linkNode)
                {
                    string typeNameReference = ((string)node.ReadParameterValue("LinkedConnectorTypeName", string.Empty)).ToString();
                    if (typeNamesSearch.Contains(typeNameReference))
                    {
                        index++;
                    }
                }
            }

            return index;
        }

        #endregion " Methoden "

        #region " Properties "

        public IMalNode MethodMalNode
        {
            get
            {
                //Spezifikum Logger: Unter dem Datafile noch ein Method-Knoten fuer etwaige Channel-Links im RecordModeNode
                if (this.MalNode.ParentExtension is DatasetFileFormatBase)
                {
                    return this.MalNode;
                }

                // Outside a datafile format the parent node acts as the method node and supplies
                // the name used by ExportName and ExportAlias.
                return this.MalNode.ParentMalNode;
            }
        }

        public string Alias
        {
            get
            {
                // A missing alias reads as an empty string.
                return ((string)MalNode.ReadParameterValue("alias", string.Empty)).ToString();
            }
            set
            {
                MalNode.SetParameter("alias", value);
            }
        }

        public string ExportName
        {
            // Placeholders are resolved against the method node, which may be the parent rather
            // than this node.
            get { return DatasetProjectSettings.ReplaceParameterPlaceholders(this.MethodMalNode, this.MethodMalNode.Name); }
        }

        public string ExportAlias
        {
            get
            {
                // An alias equal to the raw method node name is exported as empty; the comparison
                // happens before placeholder replacement, and the replacement uses this node
                // rather than the method node.
                return this.Alias == this.MethodMalNode.Name ? string.Empty : DatasetProjectSettings.ReplaceParameterPlaceholders(this.MalNode, this.Alias);
            }
        }

        public string SubConfigExportName
        {
            get
            {
                var result = this.ExportName;

                // The alias, with placeholders resolved, replaces the export name only when the
                // system references by alias and an alias is set; otherwise ExportName is kept.
                if(this.GetSystem().ReferenceViaAlias && !string.IsNullOrEmpty(this.Alias))
                {
                    result = DatasetProjectSettings.ReplaceParameterPlaceholders(this.MalNode, this.Alias);
                }

                return result;
            }
        }


        #endregion " Properties "

        #region " Knotenbenachrichtigungsmethoden "

        public IMalNode PasteNotification(IMalNode sourceMalNode)
        {
            IMalNode resultMalNode = null;

            // Only pasted trace channels are redirected: an existing child with the same name is
            // returned, or else the source itself with a status message; any other node type
            // yields null.
            if (sourceMalNode.TypeName == "BusTraceChannel" || sourceMalNode.TypeName == "EthTraceChannel")
            {
                resultMalNode = this.MalNode.ChildMalNodeList.Find(x => x.Name == sourceMalNode.Name);
                if (resultMalNode == null)
                {
                    resultMalNode = sourceMalNode;
                    this.MalNode.AddStatusInformation(string.Format(Resources.ExclamationCannotBeInsertedBelow, sourceMalNode.Name));
                }
            }

            // Without a link target, the link is initialised as detached, with this node as both
            // owner and link, and its extension must implement ISingleCustomLink.
            if (string.IsNullOrEmpty(LinkTargetGuid))
            {
                CustomLinkSingle.TargetLinkInitDetached(this.MalNode, this.MalNode, (ISingleCustomLink) this.MalNode.Extension);
            }

            return resultMalNode;
        }

        public void NotificationPropertyName(string newName)
        {
            // Refreshes the link value first, then tells notifications and formula expressions
            // that the reference moved from the previous reference and name to the new name.
            CustomLinkSingle.FindLinkUpdateValue(MalNode);

            var referenceChangedEvent = new ReferenceChangedEventArgs(MalNode.Reference, PreviousReference, newName, PreviousName);
            NotificationBase.OperandReferenceChanged(MalNode.MalSystem, referenceChangedEvent);
            FormulaScriptExpression.OperandReferenceChanged(MalNode.MalSystem, referenceChangedEvent);
        }

        #endregion " Knotenbenachrichtigungsmethoden "

        #region " Configuration-Check Methods "

        public override ConfigurationState CheckConfiguration()
        {
            // All three checks run whatever the earlier results are, and their states are combined
            // bitwise.
            ConfigurationState state = ConfigurationState.Ok;
            state |= CheckMethodNameAndAlias();
            state |= CheckTriggerConfiguration();
            state |= CheckStateOfCustomLinks();
            return state;
        }

        #endregion " Configuration-Check Methods "

        #region " Export "

        #region " Members "

        /// <summary>
        /// Member names are written verbatim as the fileformat value, so renaming a member changes
        /// the exported text.
        /// </summary>
        protected enum FileFormatTypes
        {
            vector_asc     = 0,
            vector_blf     = 1,
            vector_asc_gz  = 2,
            pcap           = 3,
            mdf40          = 4,
            mdf41          = 5
        }

        /// <summary>
        /// Member names are exported as timestampformat values; a stored byte of 1 is written as
        /// absolute.
        /// </summary>
        protected enum TimestampFormatTypes
        {
            relative   = 0,
            absolute   = 1
        }

        // Getter-Properties
        protected FileFormatTypes FileFormatType
        {
            get
            {
                // Maps the parent file-format extension to its format; any other parent, including
                // none, throws, so every property below needs a file-format parent.
                if (MalNode.ParentExtension is DatasetFileFormatVectorAscii)         return FileFormatTypes.vector_asc;
                if (MalNode.ParentExtension is DatasetFileFormatVectorAsciiCompressed)     return FileFormatTypes.vector_asc_gz;
                if (MalNode.ParentExtension is DatasetFileFormatVectorBlf)           return FileFormatTypes.vector_blf;
                if (MalNode.ParentExtension is DatasetFileFormatPcap)                return FileFormatTypes.pcap;
                if (MalNode.ParentExtension is DatasetFileFormatMdf40)               return FileFormatTypes.mdf40;
                if (MalNode.ParentExtension is DatasetFileFormatMdf41)               return FileFormatTypes.mdf41;
  
                throw new Exception("Parent-Extension has wrong type");
            }
        }

        #endregion " Members "
     
        #region " Functions "

        protected bool ExportTraceInternalEvents
        {
            get
            {
                // Every format except pcap exports internal trace events.
                switch (FileFormatType)
                {
                    case FileFormatTypes.vector_asc:
                    case FileFormatTypes.vector_blf:
                    case FileFormatTypes.vector_asc_gz:
                    case FileFormatTypes.mdf40:
                    case FileFormatTypes.mdf41:
                        return true;

                    case FileFormatTypes.pcap:
                    default:
                        return false;
                }
            }
        }

        public bool ExportTraceAllTriggers
        {
            get
            {
                // Only vector_asc and vector_asc_gz export all triggers.
                switch (FileFormatType)
                {
                    case FileFormatTypes.vector_asc:
                    case FileFormatTypes.vector_asc_gz:
                        return true;

                    default:
                        return false;
                }
            }
        }

        protected bool ExportTimestampFormat
        {
            get
            {
                // The timestamp format is written for the three vector formats, not for pcap or
                // the MDF formats.
                switch (FileFormatType)
                {
                    case FileFormatTypes.vector_asc:
                    case FileFormatTypes.vector_blf:
                    case FileFormatTypes.vector_asc_gz:
                        return true;

                    default:
                        return false;
                }
            }
        }

        #endregion "Functions" 
        
        #region " Methoden "

        public override bool CanExport()
        {
            // Export needs an active parent, a parent file format that can export, and the base
            // checks; the cast throws if the parent is not a DatasetFileFormatBase.
            if (!MalNode.ParentMalNode.Active) return false;
            if (!((DatasetFileFormatBase)MalNode.ParentExtension).CanExport()) return false;

            return base.CanExport();
        }

        public void DoExport(DatalogConfigurationWriter iw, System.Collections.Generic.List<IMalNode> nodes)
        {
            // A null or empty selection produces no output, not even an empty element.
            if (nodes == null || nodes.Count == 0)
                return;
            
            if (!CanExport()) return;
            MalNode.SetCurrentOperation(Resources.CurrentOperationExportingCan);

            DatasetFileFormatBase fileFormat = MalNode.ParentExtension as DatasetFileFormatBase;
            if (fileFormat == null) return;              // can be so, ignore...

            // Elements are written in this order: identity, datafile, snapshot size, trigger
            // config, format flags, snapshot settings, user identifier, selected channels, then
            // selected triggers.
            iw.WriteOpenTag("trace");

            iw.WriteParameter("name", ExportName, DatalogParameterType.String);
            iw.WriteParameter("alias", ExportAlias, DatalogParameterType.String);
            iw.WriteParameter("source", MalNode, DatalogParameterType.String);

            if (MalNode.ParentExtension is DatasetFileFormatBase)
            {
                iw.WriteParameter("datafile", DatasetProjectSettings.ReplaceParameterPlaceholders(MalNode.ParentMalNode, MalNode.ParentMalNode.Name), DatalogParameterType.String);
            }
            else
            {
                iw.WriteParameter("fileformat", FileFormatType.ToString(), DatalogParameterType.StringWithoutInvComma);
                iw.WriteParameter("datafilecreation", fileFormat.DatafileCreation.ToString(), DatalogParameterType.StringWithoutInvComma);
                iw.WriteParameter("datafilecreationonlimit", (fileFormat.Snapshot || fileFormat.DatafileCreationLimit), DatalogParameterType.Bool);
                iw.WriteParameter("datafilesize", fileFormat.DataFileSize, DatalogParameterType.MegabyteToByte);
            }
            // The maximum total size is written only for snapshot datafiles, converted from
            // megabytes to bytes.
            if (fileFormat.Snapshot)
            {
                iw.WriteParameter("datafilemaxtotalsize", fileFormat.DataFileMaxTotalSize, DatalogParameterType.MegabyteToByte);
            }
            DoExportTriggerConfig(iw);

            if (MalNode.ParentExtension is DatasetFileFormatBase)
            {
                // Start/stop trigger events are written only for these three trigger modes.
                if (Mode == TriggerConfigMode.StartAndStopTrigger || Mode == TriggerConfigMode.StartIsInvertedStop || Mode == TriggerConfigMode.Master)
                    iw.WriteParameter("start_stop_triggerevents", MalNode, DatalogParameterType.Bool);
            }

            if (ExportTraceInternalEvents)
                iw.WriteParameter("traceinternalevents", MalNode, DatalogParameterType.Bool);

            if (ExportTraceAllTriggers)
                iw.WriteParameter("tracealltriggers", MalNode, DatalogParameterType.Bool);

            if (ExportTimestampFormat)
                iw.WriteParameter("timestampformat", ((TimestampFormatTypes)(byte)MalNode.ParentMalNode.GetParameter("timestampformat")).ToString(), DatalogParameterType.StringWithoutInvComma);

            if (fileFormat.Snapshot)
            {
                iw.WriteParameter("snapshot", fileFormat.Snapshot, DatalogParameterType.Bool);
                iw.WriteParameter("snapshotnumfiles", fileFormat.SnapshotNumFiles, DatalogParameterType.Integer);
                // The snapshot trigger is written only when the file format names one.
                if (!string.IsNullOrEmpty(fileFormat.TriggerName))
                    iw.WriteParameter("snapshottrigger", fileFormat.TriggerName, DatalogParameterType.String);
            }

            iw.WriteParameter("useridentifier", MalNode, DatalogParameterType.String);

            if (!(MalNode.ParentExtension is DatasetFileFormatBase))
            {
                iw.WriteParameter("discardifempty", MalNode.ParentMalNode, DatalogParameterType.Bool);
                fileFormat.DoExportFileTrigger(iw);
            }
            // Only children that are in the caller's selection are exported, in child-list order.
            foreach (IMalNode node in MalNode.ChildMalNodeList.Where(nodes.Contains))
            {
            	((LoggerObject)node.Extension).DoExport(iw);
            }

            if (this.ExportTraceAllTriggers)
            {
                // Triggers live in a BusTraceTriggers child of the parent; only triggers that are
                // active and also selected are written.
                IMalNode triggersNode = MalNode.ParentMalNode.GetFirstChildOfType("BusTraceTriggers", false);
                if (triggersNode != null)
                {
                    foreach (IMalNode node in triggersNode.GetChildListOfType("BusTraceTrigger", false).Where(x => x.Active && nodes.Contains(x)).ToList())
                    {
                        ((BusTraceTrigger)node.Extension).DoExport(iw);
                    }
                }
            }

            iw.WriteCloseTag("trace");
        }

        /// <summary>
        /// Writes reduced trace elements for the dataset's traces that are not selected themselves
        /// but have selected channels or triggers; each element holds only the name and those
        /// members.
        /// </summary>
        public static void DoSubConfigExportTraceExtensions(DatalogConfigurationWriter iw, IMalNode datasetNode, System.Collections.Generic.List<IMalNode> nodes)
        {
            if (datasetNode == null || nodes == null || nodes.Count == 0)
                return;

            // BusTrace nodes are gathered before EthTrace nodes, which sets the order of the
            // elements.
            var datasetTotalMethodNodes = Datasets.GetAllIMethodNodesOfDataset(datasetNode);
            var busTraceNodes = datasetTotalMethodNodes.Where(x => x.Extension is BusTrace && ((BusTrace) x.Extension).CanExport());
            var ethTraceNodes = datasetTotalMethodNodes.Where(x => x.Extension is EthTrace && ((EthTrace) x.Extension).CanExport());
            var traceNodes = new System.Collections.Generic.List<IMalNode>();
            traceNodes.AddRange(busTraceNodes);
            traceNodes.AddRange(ethTraceNodes);
            if (traceNodes.Count == 0) return;

            foreach (IMalNode traceNode in traceNodes)
            {
                // Traces that are selected as a whole are skipped here.
                if (nodes.Contains(traceNode)) continue;

                // Leaves the whole method, not just this trace, when the system is not a Logger;
                // this check is reached only for an unselected trace.
                if (!(datasetNode.MalSystem.Extension is Logger))
                    return;

                BusTraceBase busTraceBase = traceNode.Extension as BusTraceBase;
                // CanExport is checked again through the base type, and a node failing either test
                // is skipped.
                if (busTraceBase == null || !busTraceBase.CanExport()) continue;

                // nicht channelspezifische Trace auslassen
                var channels = traceNode.ChildMalNodeList.Where(nodes.Contains).ToList();
                {
                    // Triggers are collected from every BusTraceTriggers child of the trace's
                    // parent; a trace with no selected channels and no active selected triggers is
                    // skipped.
                    var triggers = traceNode.ParentMalNode.ChildMalNodeList.Where(x => x.Extension is BusTraceTriggers).SelectMany(x => x.ChildMalNodeList).Where(x => x.Active && nodes.Contains(x)).ToList();
                    if (channels.Count == 0 && triggers.Count == 0) continue;
                }

                iw.WriteOpenTag("trace");

                // Only the name is written, using the alias when the system references by alias.
                iw.WriteParameter("name", busTraceBase.SubConfigExportName, DatalogParameterType.String);

                foreach (IMalNode node in channels)
                {
                    ((TraceChannelBase)node.Extension).DoExport(iw);
                }

                // Triggers follow the channels and are written only for formats that export all
                // triggers.
                if (busTraceBase.ExportTraceAllTriggers)
                {
                    // export traces triggers
                    foreach (IMalNode node in traceNode.ParentMalNode.ChildMalNodeList.Where(x => x.Extension as BusTraceTriggers != null).SelectMany(x => x.ChildMalNodeList).Where(x => x.Active && nodes.Contains(x)).ToList())
                    {
                        ((BusTraceTrigger)node.Extension).DoExport(iw);
                    }
                }


                iw.WriteCloseTag("trace");
            }
        }

        #endregion " Methoden "

        #endregion " Export "
    }
}
