/*
 * Builds a script syntax checker loaded with the names the rest of the configuration offers (bus
 * aliases, signals, stations with their DAQ lists, triggers, methods, datasets, data files,
 * partitions and fixed roles and tags), then runs the script text through it. UpdateScript
 * collects the error text and can store the signals and triggers the script exports or uses in the
 * LastExported and LastUsed properties. CheckScriptExport later reads those stored lists to flag
 * script signal and trigger nodes the text no longer defines. CheckConfiguration ORs all check
 * results, running the syntax check before the export check so the stored lists are current.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared;
using CALVETIX.Visual.Dialogs;
using ScriptEngine;
using SyntaxCheck = ScriptEngine.SyntaxCheck;

namespace EldeLio
{
    public partial class Script : LoggerObject, ILicensedFeature, ISupportSubConfig, IPatchAfterLoad
    {
        /// <summary>
        /// Any exception while gathering names is swallowed and null is returned. The callers then
        /// call into the null checker inside their own try blocks, so UpdateScript returns
        /// "Exception:" text and CheckScriptDependencyOrder returns Ok.
        /// </summary>
        private SyntaxCheck SetupSyntaxCheck(bool withExportTypes = true, bool considerOrder = false)
        {
            try
            {
                // Most imported names are wrapped in single quotes, so script code refers to them
                // as quoted identifiers.
                var syntaxCheck = new SyntaxCheck();

                // Import analog bus aliases
                var importedBusTypes =
                    Connector.GetAllConnectorNodesOfSystem(MalNode.MalSystem)
                        .Where(x => x.Active)
                        .Select(node => new SyntaxCheck.ImportedBusAlias("'" + node.Name + "'", ((IBusType)node.Extension).BusType))
                        .ToArray();
                // Each active connector node's extension is cast to IBusType; an extension without
                // that interface throws and ends the whole setup with null.
                syntaxCheck.SetImportAliasNames(importedBusTypes);

                // Import export types if accessible (may not be on first adding since missing timer synchronisation)
                if (withExportTypes)
                {
                    // When withExportTypes is false, no signal or trigger names are imported at
                    // all, not even an empty list.
                    string[] signalExportNames = SignalNames(considerOrder);
                    syntaxCheck.SetImportSignalNames(signalExportNames);
                }

                // Import all daq stations
                var importedStations = 
                    Connector.GetAllISignalEngineStationNodesOfSystem(MalNode.MalSystem)
                        .Where(x => ((LoggerObject)x.Extension).IsActive())
                        .Select(t => new SyntaxCheck.ImportedStation("'" + ((ISignalEngineStation)t.Extension).StationName + "'", t.ChildMalNodeList.Where(x => x is IMalDaqList && ((IMalDaqList)x).DaqType != IMalDaqList.DaqTypeEnum.Xcp_Master).Select(x => "'" + x.Name + "'").ToList()))
                        .ToArray();
                // Each active station is paired with the quoted names of its child DAQ lists,
                // leaving out lists of type Xcp_Master.
                syntaxCheck.SetImportStations(importedStations);

                // Import export types if accessible (may not be on first adding since missing timer synchronisation)
                if (withExportTypes)
                {
                    var triggerNames = TriggerNames(considerOrder);
                    syntaxCheck.SetImportTriggerNames(triggerNames);
                }

                // Import all available methods
                var malNodeDatasets = 
                    MalNode.MalSystem.ChildMalNodeList.Find(x => x.Extension is Datasets);
                // The second value passed is the parent node's name when the method sits under a
                // dataset file format, otherwise the method node's own name.
                var importedMethodNames =
                    Datasets.GetAllIMethodNodesOfDatasets(malNodeDatasets)
                        .Where(x => ((LoggerObject)x.Extension).IsActive())
                        .Select(x =>
                            new SyntaxCheck.ImportedMethod("'" + ((IMethod)x.Extension).MethodMalNode.Name + "'",
                                x.ParentExtension is DatasetFileFormatBase
                                    ? x.ParentMalNode.Name
                                    : x.Name)
                        ).ToArray();
                syntaxCheck.SetImportMethodNames(importedMethodNames);
                
                // Import all available datasets
                var datasetNameList = malNodeDatasets.ChildMalNodeList.Where(x => ((LoggerObject)x.Extension).IsActive()).Select(x => "'" + x.Name + "'").ToArray();
                // The dataset names are the active direct children of the first system child whose
                // extension is Datasets.
                syntaxCheck.SetImportDatasetNames(datasetNameList);

                // Import all available file name ALIASES for datasets
                var importedDataFiles = new System.Collections.Generic.List<SyntaxCheck.ImportedDataFiles>();
                // Only active file format nodes with a DatasetFileFormatBase extension count, and
                // each adds two entries, so a file node named data is accepted both as data and as
                // 'data'.
                foreach (var dataFile in Datasets.GetAllFileFormatNodesOfDatasets(malNodeDatasets)
                    .Where(file => file.Extension is DatasetFileFormatBase && ((LoggerObject)file.Extension).IsActive()))
                {
                    importedDataFiles.Add(new SyntaxCheck.ImportedDataFiles(dataFile.Name, true));
                    importedDataFiles.Add(new SyntaxCheck.ImportedDataFiles("'" + dataFile.Name + "'", true));
                }
                syntaxCheck.SetImportDataFiles(importedDataFiles.ToArray());

                // Import available disk partitions
                var partitionsNode = MalNode.MalSystem.ChildMalNodeList.Find(x => x.TypeName == "DiskPartitions");
                // Without a DiskPartitions node, SetImportPartitionNames is never called.
                if (partitionsNode != null)
                {
                    var partitionsNameList = 
                        partitionsNode
                        .ChildMalNodeList.Where(v => v.TypeName == "DiskPartition" && ((LoggerObject)v.Extension).IsActive()).Select(x => "'" + x.Name + "'").ToList();
                    syntaxCheck.SetImportPartitionNames(partitionsNameList.ToArray());
                }

                // Import special channel roles
                var specialRoleNameList = new string[]{
                    "vin",
                    "odo",
                    "gps_lat",
                    "gps_lon",
                    "gps_ele"
                };
                // Unlike the configuration-derived names, these fixed role names are passed
                // without quotes.
                syntaxCheck.SetImportSpecialRoles(specialRoleNameList);

                // Import special dataset tags
                var specialTagNameList = new string[]{
                    "fn",
                    "sn",
                    "vin",
                    "odo",
                    "datasetlocalid",
                    "datasetglobalid"
                };
                syntaxCheck.SetImportSpecialTags(specialTagNameList);

                return syntaxCheck;
            }
            catch (System.Exception)
            {
                // Ignored
            }
            return null;
        }

        /// <summary>
        /// Check the given script program and update export-types and -list of the given instance.
        /// This operation find out, which other network items this script references. For example the
        /// script may define their own signals but also import a signal from the A2l configuration file.
        /// </summary>
        public string UpdateScript(bool updateDefinedResources, bool considerOrder = false)
        {
            // An empty result means the script checked without errors; CheckScriptProgramText
            // raises its warning for any non-empty result.
            string errorMessages = string.Empty;

            try
            {
                // The checker comes from SetupSyntaxCheck with export types always included, and
                // it is disposed when the block ends.
                using (var syntaxCheck = SetupSyntaxCheck(true, considerOrder)) {
                    // Update inner program memory
                    string scriptProgramText = ((IMalScript)MalNode).ScriptText;
                    syntaxCheck.UpdateProgram(scriptProgramText);
                    // Line breaks in the checker's messages are turned into CRLF pairs for
                    // display.
                    errorMessages = syntaxCheck.GetErrorMessages().Replace("\n", "\r\n");

                    // Update information which this script exports as new resources
                    if (updateDefinedResources)
                    {
                        // The stored export lists are assigned before UpdateDefinedSignals and
                        // UpdateDefinedTrigger use them, and CheckScriptExport reads them later.
                        LastExportedSignals = syntaxCheck.GetExportSignalNames();
                        UpdateDefinedSignals(LastExportedSignals);

                        LastExportedTriggers = syntaxCheck.GetExportTriggerNames();
                        UpdateDefinedTrigger (LastExportedTriggers);

                        // Used-import lists are only refreshed together with the export lists,
                        // when updateDefinedResources is true.
                        LastUsedImportSignals = syntaxCheck.GetUsedImportSignalNames();
                        LastUsedImportTriggers = syntaxCheck.GetUsedImportTriggerNames();
                    }
                }
            }
            catch (System.Exception e)
            {
                // On an exception the message replaces any error text gathered so far.
                errorMessages = "Exception:\r\n" + e.Message;
            }

            return errorMessages;
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, a signal passes if it is not a ScriptSignal,
        /// has no Script ancestor, or belongs to another script that, when withOrder is set, has a
        /// lower priority. Example: with this script at priority 3, a signal from a priority-2
        /// script is listed, while one from a priority-3 or priority-5 script is not. Priority is
        /// read with 1 as the fallback argument.
        /// </summary>
        private System.Collections.Generic.List<LoggerObject> SignalItems(bool withOrder = false)
        {
            return MalNode.MalSystem.GetActiveChannelList()
                // List only signals which not derived from this script
                .Where(x => x.Extension is SignalNamespace
                && (!(x.Extension is ScriptSignal)
                || x.Extension.MalNode.GetAncestorOfType("Script") == null
                || x.Extension.MalNode.GetAncestorOfType("Script").Extension != this
                && (!withOrder || (uint)x.Extension.MalNode.GetAncestorOfType("Script").ReadParameterValue("priority", 1) < (uint)MalNode.ReadParameterValue("priority", 1)))).Select(x => (SignalNamespace)x.Extension)
                .ToList<LoggerObject>();
        }

        /// <summary>
        /// Drops every ScriptSignal regardless of which script owns it, unlike SignalItems, which
        /// keeps those of other scripts.
        /// </summary>
        private System.Collections.Generic.List<LoggerObject> SignalItemsWithoutScriptSignals()
        {
            return MalNode.MalSystem.GetActiveChannelList()
                // List only signals which not derived from this script
                .Where(x => x.Extension is SignalNamespace
                && (!(x.Extension is ScriptSignal)))
                .Select(x => (SignalNamespace)x.Extension)
                .ToList<LoggerObject>();
        }

        private string[] SignalNames(bool withOrder = false)
        {
            // Signal names are the NamespaceSignal values, added without the quote wrapping used
            // for triggers.
            return SignalItems(withOrder).Select(x => ((SignalNamespace)x).NamespaceSignal).ToArray();
        }

        private System.Collections.Generic.List<LoggerObject> TriggerItems(bool withOrder = false)
        {
            // Applies the same ownership and priority filter as SignalItems, but with no
            // SignalNamespace type restriction on the list entries.
            return ((LoggerObject)MalNode.MalSystem.Extension).GetActiveTriggerList()
                // List only triggers which not derived from this script
                .Where(x => !(x.Extension is ScriptTrigger)
                || x.Extension.MalNode.GetAncestorOfType("Script") == null
                || x.Extension.MalNode.GetAncestorOfType("Script").Extension != this
                && (!withOrder || (uint)x.Extension.MalNode.GetAncestorOfType("Script").ReadParameterValue("priority", 1) < (uint)MalNode.ReadParameterValue("priority", 1))).Select(y =>
                    (LoggerObject)y.Extension).ToList();
        }

        private System.Collections.Generic.List<LoggerObject> TriggerItemsWithoutScriptTriggers()
        {
            return ((LoggerObject)MalNode.MalSystem.Extension).GetActiveTriggerList()
                // List only triggers which not derived from this script
                .Where(x => !(x.Extension is ScriptTrigger)).Select(y =>
            (LoggerObject)y.Extension).ToList();
        }

        /// <summary>
        /// Every trigger contributes its quoted node name. An AudioInEvent attached to a trigger
        /// group adds a second entry, so a grouped audio trigger Mic yields 'Mic' and
        /// 'Mic_grouped'.
        /// </summary>
        private static string[] TriggerNamesFromTriggerItems(System.Collections.Generic.IReadOnlyCollection<LoggerObject> triggerItems)
        {
            System.Collections.Generic.List<string> list = triggerItems.Select(x => "'" + x.MalNode.Name + "'").ToList();

            var audioTrigs = triggerItems.Where(x => x is AudioInEvent && ((AudioInEvent)x).IsTriggerAttachedToAnyTriggerGroup());
            list.AddRange(audioTrigs.Select(trigaudio => "'" + trigaudio.MalNode.Name + "_grouped'"));

            return list.ToArray();
        }

        private string[] TriggerNames(bool withOrder = false)
        {
            return TriggerNamesFromTriggerItems(TriggerItems(withOrder));
        }

        /// <summary>
        /// Re-checks the script against every non-script signal and trigger plus the supplied
        /// extSignals and extTriggers, so it shows whether the script resolves when only those
        /// script items exist. Any checker error sets the ordering warning.
        /// </summary>
        public ConfigurationState CheckScriptDependencyOrder(System.Collections.Generic.List<LoggerObject> extSignals, System.Collections.Generic.List<LoggerObject> extTriggers)
        {
            try
            {
                // Test script on export types with dependences to ext signals and triggers
                using (var syntaxCheck = SetupSyntaxCheck(true, false)) {
                    // Disable tested signals and triggers
                    var signs = SignalItemsWithoutScriptSignals();
                    // extSignals is cast to SignalNamespace below, so each entry must be one.
                    signs.AddRange(extSignals);
                    string[] signalExportNames = signs.Select(x => ((SignalNamespace)x).NamespaceSignal).ToArray();
                    // Calling the import setters again here changes the signal and trigger sets
                    // SetupSyntaxCheck already passed to this checker.
                    syntaxCheck.SetImportSignalNames(signalExportNames);
                    var trigs = TriggerItemsWithoutScriptTriggers();

                    trigs.AddRange(extTriggers);
                    var triggerNames = TriggerNamesFromTriggerItems(trigs);
                    syntaxCheck.SetImportTriggerNames(triggerNames);

                    // Update inner program memory
                    string scriptProgramText = ((IMalScript)MalNode).ScriptText;
                    syntaxCheck.UpdateProgram(scriptProgramText);
                    var errorMessages = syntaxCheck.GetErrorMessages();

                    // Create warning message    
                    string msg = string.Empty;
                    // Any non-empty error text counts as a dependency failure; the warning text is
                    // the resource message, a CRLF, and the raw errors.
                    bool stat = errorMessages.Length > 0;
                    if (stat)
                    {
                        msg = Configuration.Properties.Resources.ScriptNotInRightPlaceDependenciesCouldNotBeResolved;
                        msg += "\r\n";
                        msg += errorMessages;
                    }
                    // Create state change object
                    return ManageWarningStatus(UniqueStatusId.WarningScriptsMustBeInTheRightOrder, msg, stat);
                }
            }
            catch (System.Exception)
            {
                // Ignored
            }
            // Reached only after an exception, which leaves the ordering warning status untouched.
            return ConfigurationState.Ok;
        }

        public override ConfigurationState CheckConfiguration()
        {
            // The bitwise | evaluates every check, so all statuses are updated even after one
            // fails. Exported resources are rewritten only while UpdatedExportItemsOnce() returns
            // false.
            return
                ConfigurationState.Ok |
                CheckScriptName() |
                CheckScriptEmpty() |
                CheckScriptProgramText(UpdatedExportItemsOnce()==false) |
                CheckScriptExport() |
                CheckExportedItems();
        }

        public ConfigurationState CheckScriptEmpty()
        {
            // A null script text counts as empty, the same as "".
            var stat = string.IsNullOrEmpty(((IMalScript)MalNode).ScriptText);
            return ManageWarningStatus(UniqueStatusId.WarningScriptMustNotBeEmpty, Configuration.Properties.Resources.WarningScriptMustNotBeEmpty, stat);
        }

        public ConfigurationState CheckScriptName()
        {
            var errorState = ConfigurationState.Ok;

            // Check of the script name equals any other MAL node
            bool stat = MalNode.ParentMalNode.ChildMalNodeList.Any(x => x != MalNode && x.Name == MalNode.Name);
            // Only sibling nodes under the same parent are compared, and the node itself is
            // excluded so it does not match its own name.
            errorState |= ManageErrorStatus(UniqueStatusId.ErrorNotAllowedEqualNames, Configuration.Properties.Resources.ErrorNotAllowedEqualNames, stat);

            // Check of the script has the same name as any XETK script.
            stat = LoggerObject.GetAllChildNodesFlat(MalNode.MalSystem, false
                ).Where(x => x.Extension is EcuProtocolXcp && !string.IsNullOrEmpty(((EcuProtocolXcp)x.Extension).XetkScriptName)
                ).Select(x => ((EcuProtocolXcp)x.Extension).XetkScriptName
                ).ToList().Any(x => x == MalNode.Name);
            // Any XCP protocol node anywhere in the system whose non-empty XetkScriptName equals
            // this script's name raises the error.
            return errorState | ManageErrorStatus(UniqueStatusId.ErrorNameEqualToXetkScriptName, Configuration.Properties.Resources.ErrorNameEqualToXetkScriptName, stat);
        }

        /// <summary>
        /// The check uses the default considerOrder of false, so scripts of any priority supply
        /// imports.
        /// </summary>
        public ConfigurationState CheckScriptProgramText(bool updateDefinedResources)
        {
            // Check script text
            var stat = !string.IsNullOrEmpty(UpdateScript(updateDefinedResources));
            // The warning is set when UpdateScript returns any text, whether syntax errors or
            // exception text.
            return ManageWarningStatus(UniqueStatusId.WarningScriptSyntaxError, Configuration.Properties.Resources.WarningScriptSyntaxError, stat);
        }

        /// <summary>
        /// Check state of referenced signals and trigger
        /// </summary>
        public ConfigurationState CheckScriptExport()
        {
            var state = ConfigurationState.Ok;

            // State which are not existing in the script code anymore
            var triggerGroup = MalNode.ChildMalNodeList.Find(x => x.TypeName == "ScriptTriggers");
            // Skipped entirely until UpdateScript has stored an export list, so the trigger nodes
            // keep their previous warning status.
            if (triggerGroup != null && LastExportedTriggers != null)
            {
                foreach (var check in triggerGroup.ChildMalNodeList)
                {
                    var toLoggerObject = (LoggerObject)check.Extension;
                    // Exported entries of type triggergroup are ignored, and names are compared
                    // after removing their quotes. Example: an exported 'T1' matches the node T1,
                    // and a node with no match gets the warning.
                    var stat = LastExportedTriggers.Where(t => t.Type != "triggergroup").All(x => StripInvertedCommas(x.Name) != check.Name);
                    state |= toLoggerObject.ManageWarningStatus(UniqueStatusId.WarningScriptTriggerNotExisting, Configuration.Properties.Resources.WarningScriptTriggerNotExisting, stat);
                }
            }

            // State which are not existing in the script code anymore
            var signalGroup = MalNode.ChildMalNodeList.Find(x => x.TypeName == "ScriptSignals");
            if (signalGroup != null && LastExportedSignals != null)
            {
                foreach (var check in signalGroup.ChildMalNodeList)
                {
                    var toLoggerObject = (LoggerObject)check.Extension;
                    // Signal nodes are matched by comparing the exported FullName with the node's
                    // NamespaceSignal, with no quote stripping.
                    var stat = LastExportedSignals.All(x => x.FullName != ((ScriptSignal)check.Extension).NamespaceSignal);
                    state |= toLoggerObject.ManageWarningStatus(UniqueStatusId.WarningScriptSignalNotExisting, Configuration.Properties.Resources.WarningScriptSignalNotExisting, stat);
                }
            }

            // The state is the OR of every per-node warning, and Ok when neither group is present.
            return state;
        }
    }
}
