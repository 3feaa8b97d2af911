/*
 * Supplies the script editor's highlighting styles, keyword list and the small menu and
 * syntax-check result types, checks whether names the script exports clash with items already in
 * the measurement, and writes the script into the datalog export. CheckExportedItems parses the
 * current script text once, then passes the exported signal and trigger names to the three Check
 * methods and ORs their states together. Each Check method collects conflicting nodes, hands them
 * to ManageWarningStatusOfAlreadyKnownElements under its own status id, and returns Warning if it
 * found any. DoExport always returns an empty string and writes nothing unless CanExport allows
 * it.
 */
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Acquisition.MalApiEx;
using CALVETIX.Shared.Base;
using CALVETIX.Shared.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using CALVETIX.Shared.GpgWrapper;
using CALVETIX.Shared.Types;

namespace EldeLio
{
    public partial class Script : LoggerObject, ILicensedFeature, ISupportSubConfig, IPatchAfterLoad
    {

        #region Functionality

        /// <summary>
        /// Style table keyed by index 0 to 7; each entry stores a System.Drawing color as a packed
        /// ARGB int plus bold and italic flags.
        /// </summary>
        readonly Dictionary<int, IMalScriptStyleSettings> _styleSettings = new Dictionary<int, IMalScriptStyleSettings>()
        {
            {0, new MalScriptStyleSettings() {ForeColor = Color.Black.ToArgb(), Bold = false, Italic = false}},
            {1, new MalScriptStyleSettings() {ForeColor = Color.Gray.ToArgb(), Bold = false, Italic = true}},
            {2, new MalScriptStyleSettings() {ForeColor = Color.Blue.ToArgb(), Bold = true, Italic = false}},
            {3, new MalScriptStyleSettings() {ForeColor = Color.DarkGreen.ToArgb(), Bold = false, Italic = false}},
            {4, new MalScriptStyleSettings() {ForeColor = Color.Red.ToArgb(), Bold = false, Italic = false}},
            {5, new MalScriptStyleSettings() {ForeColor = Color.DarkRed.ToArgb(), Bold = false, Italic = true}},
            {6, new MalScriptStyleSettings() {ForeColor = Color.Purple.ToArgb(), Bold = true, Italic = false}},
            {7, new MalScriptStyleSettings() {ForeColor = Color.DarkRed.ToArgb(), Bold = false, Italic = false}}
        };

        /// <summary>
        /// Words the editor treats as keywords: C-like control-flow and type names followed by the
        /// upper-case script statement words.
        /// </summary>
        readonly List<string> _keywords = new List<string>
        {
            "if",
            "else",
            "while",
            "do",
            "for",
            "return",
            "long",
            "int",
            "double",
            "float",
            "string",
            "bool",
            "void",
            "EVENT",
            "CYCLE",
            "FREE",
            "TIME",
            "TIMEOUT",
            "RECEIVE",
            "UPDATE",
            "CHECKALIVE",
            "CONTINUITY",
            "TRIGGER",
            "ON",
            "LEVEL",
            "GROUPS",
            "SET",
            "RESET",
            "MESSAGE",
            "TERM",
            "TRACE",
            "BUS",
            "SIGNAL",
            "DIGITAL_OUT",
            "TRIGGER_GROUP",
            "PRETIME",
            "POSTTIME",
            "P_EVER",
            "P_CONFIG",
            "P_DATASET",
            "P_TRANSFER",
            "GATEWAY",
            "SOURCE",
            "TARGET",
            "DEFAULT",
            "FILTERRULE",
            "ABKMAILBOX",
            "USBPLUGGED",
            "USBUNPLUGGED",
        };

        [ExcludeFromCodeCoverage]
        class MalScriptMenuConfiguration : IMalScriptMenuConfiguration
        {
            /// <summary>
            /// MenuType is a fixed prefix plus the hash of the current time, so instances created
            /// at different moments usually differ, but uniqueness is not guaranteed.
            /// </summary>
            public MalScriptMenuConfiguration()
            {
                MenuType = "EldeLioScriptMenuConfig" + DateTime.Now.GetHashCode();
                MenuItems = new List<IMalScriptMenuItem>();
            }

            public string MenuType { get; set; }
            public List<IMalScriptMenuItem> MenuItems { get; set; }
        }

        /// <summary>
        /// Shared Name and Icon for buttons and submenus; abstract so only the concrete item kinds
        /// are created.
        /// </summary>
        [ExcludeFromCodeCoverage]
        abstract class MalScriptMenuItem : IMalScriptMenuItem
        {
            public string Name { get; set; }
            public Byte[] Icon { get; set; }
        }

        [ExcludeFromCodeCoverage]
        class MalScriptMenuButton : MalScriptMenuItem, IMalScriptMenuButton
        {
            public MalScriptMenuButtonClickDelegate Click { get; set; }
        }

        [ExcludeFromCodeCoverage]
        class MalScriptSubMenuItem : MalScriptMenuItem, IMalScriptSubMenuItem
        {
            /// <summary>
            /// The list starts empty rather than null so callers can add child items straight away.
            /// </summary>
            public MalScriptSubMenuItem()
            {
                MenuItems = new List<IMalScriptMenuItem>();
            }
            public List<IMalScriptMenuItem> MenuItems { get; set; }
        }

        /// <summary>
        /// Adds no members; a snippet differs from a button only by the interface it implements.
        /// </summary>
        [ExcludeFromCodeCoverage]
        class MalScriptMenuSnippet : MalScriptMenuButton, IMalScriptMenuSnippet
        {
        }

        class MalScriptStyleSettings : IMalScriptStyleSettings
        {
            public int ForeColor { get; set; }
            public bool Bold { get; set; }
            public bool Italic { get; set; }
        }

        #region Internal class

        public class MalScriptSyntaxCheckResult : IMalScriptSyntaxCheckResult
        {
            public int Line { get; set; }
            public String Message { get; set; }
        }

        #endregion

        #endregion

        /// <summary>
        /// Returns Ok without calling the warning helper when this script node has no
        /// "ScriptSignals" child, so in that case no status is updated.
        /// </summary>
        private ConfigurationState CheckDefinedSignals(IList<ScriptEngine.SyntaxCheck.ExportedSignal> signals)
        {
            // get all existing Signals 
            var existingSignalNodes = MalNode.ChildMalNodeList.Find(x => x.TypeName == "ScriptSignals");
            if (existingSignalNodes == null)
            {
                return ConfigurationState.Ok;
            }

            // Candidate clashes are namespace signals owned by anything other than this script
            // instance and not stored under a "ScriptOld" ancestor.
            var namespaceSignalsInMeasurement = MalNode.MalSystem.GetChannelList()
                .Where(x => x.ParentMalNode.ParentExtension != this && // exclude other script instances                
                    x.GetAncestorOfType("ScriptOld") == null &&    // exclude old signal types stored in "OldScripts" during serialization (eg. Counter)
                    x.Extension is SignalNamespace)
                .ToList();
            var listOfAlreadyKnownElements = new List<IMalNode>();
            foreach (var sig in signals)
            {
                // Find exported signals that exists in the measurement but are not defined in a script signal
                if (existingSignalNodes.ChildMalNodeList.Find(x => ((ScriptSignal)x.Extension).NamespaceSignal == sig.FullName) == null)
                {
                    var conflictingNamespaceSignalInMeasurement = namespaceSignalsInMeasurement.Find(x => ((SignalNamespace)x.Extension).NamespaceSignal == sig.FullName);
                    if (conflictingNamespaceSignalInMeasurement != null)
                        listOfAlreadyKnownElements.Add(conflictingNamespaceSignalInMeasurement);
                }
            }

            // Called even when the list is empty, so the helper always receives the current set
            // for this status id.
            ManageWarningStatusOfAlreadyKnownElements(UniqueStatusId.WarningScriptSignalNameNotUnique, Resources.WarningScriptSignalNameNotUnique, listOfAlreadyKnownElements);

            return listOfAlreadyKnownElements.Count > 0 ? ConfigurationState.Warning : ConfigurationState.Ok;

        }

        /// <summary>
        /// Same early Ok as the signal check, here when no "ScriptTriggers" child exists.
        /// </summary>
        private ConfigurationState CheckDefinedTriggers(IList<ScriptEngine.SyntaxCheck.ExportedTrigger> triggers)
        {
            // get all existing "ScriptTriggers" 
            var existingScriptTriggers = MalNode.ChildMalNodeList.Find(x => x.TypeName == "ScriptTriggers");
            if (existingScriptTriggers == null)
            {
                return ConfigurationState.Ok;
            }
            
            var listOfAlreadyKnownElements = new List<IMalNode>();
            foreach (var trigger in triggers)
            {
                // Only quoted names that are not trigger groups are checked, e.g. "'T1'" becomes
                // "T1". A name that is a single quote character passes both tests and makes
                // Substring throw, which CheckExportedItems turns into Warning.
                if (trigger.Name.StartsWith("'") && trigger.Name.EndsWith("'") && trigger.Type != "triggergroup")
                {
                    var triggerName = trigger.Name.Substring(1, trigger.Name.Length - 2);
                    // A name this script already defines under ScriptTriggers is its own and is
                    // skipped; otherwise ExistingTrigger looks for a same-named trigger elsewhere.
                    if (existingScriptTriggers.ChildMalNodeList.Find(x => x.Name == triggerName) == null)
                    {
                        var conflictingTrigger = ExistingTrigger(triggerName);
                        if (conflictingTrigger != null)
                            listOfAlreadyKnownElements.Add(conflictingTrigger);
                    }
                }
            }

            ManageWarningStatusOfAlreadyKnownElements(UniqueStatusId.WarningScriptTriggerNameNotUnique, Resources.WarningScriptTriggerNameNotUnique, listOfAlreadyKnownElements);

            return listOfAlreadyKnownElements.Count > 0 ? ConfigurationState.Warning : ConfigurationState.Ok;
        }

        /// <summary>
        /// Two passes share one result list: first the quoted trigger-group declarations, then
        /// every quoted group name referenced by any trigger. The list is not deduplicated, so the
        /// same node can be added more than once.
        /// </summary>
        private ConfigurationState CheckDefinedTriggerGroups(IList<ScriptEngine.SyntaxCheck.ExportedTrigger> triggers)
        {
            // get all existing "ScriptTriggerGroups"
            var existingScriptTriggerGroups = MalNode.ChildMalNodeList.Find(x => x.TypeName == "ScriptTriggerGroups");
            if (existingScriptTriggerGroups == null)
            {
                return ConfigurationState.Ok;
            }
            var listOfAlreadyKnownElements = new List<IMalNode>();
            foreach(var trigger in triggers) { 
                // First pass: only declarations of type "triggergroup", looked up via
                // ExistingTriggerGroup.
                if (trigger.Name.StartsWith("'") && trigger.Name.EndsWith("'") && trigger.Type == "triggergroup")
                {
                    var triggerGroupName = trigger.Name.Substring(1, trigger.Name.Length - 2);
                    if (existingScriptTriggerGroups.ChildMalNodeList.Find(x => x.Name == triggerGroupName) == null)
                    {
                        var conflictingTriggerGroup = ExistingTriggerGroup(triggerGroupName);
                        if (conflictingTriggerGroup != null)
                            listOfAlreadyKnownElements.Add(conflictingTriggerGroup);
                    }
                }
            }
            // Second pass: a referenced group name not defined by this script counts as a clash
            // only if ExistingTrigger finds a node that is not itself a TriggerGroup or
            // ScriptTriggerGroup, i.e. the group name is taken by an ordinary trigger.
            foreach (var trigger in triggers)
            {
                foreach(var group in trigger.Groups)
                {
                    if (group.StartsWith("'") && group.EndsWith("'"))
                    {
                        var triggerGroupName = group.Substring(1, group.Length - 2);
                        if (existingScriptTriggerGroups.ChildMalNodeList.Find(x => x.Name == triggerGroupName) == null)
                        {
                            var conflictingTrigger = ExistingTrigger(triggerGroupName);
                            if (conflictingTrigger != null &&
                                conflictingTrigger.TypeName != "TriggerGroup" &&
                                conflictingTrigger.TypeName != "ScriptTriggerGroup")
                                listOfAlreadyKnownElements.Add(conflictingTrigger);
                        }
                    }
                }
            }

            ManageWarningStatusOfAlreadyKnownElements(UniqueStatusId.WarningScriptTriggerGroupNameNotUnique, Resources.WarningScriptTriggerGroupNameNotUnique, listOfAlreadyKnownElements);

            return listOfAlreadyKnownElements.Count > 0 ? ConfigurationState.Warning : ConfigurationState.Ok;
        }

        public ConfigurationState CheckExportedItems()
        {
            // Bitwise OR never clears bits, so a Warning from any check survives to the result.
            ConfigurationState ctr = ConfigurationState.Ok;

            try
            {
                // The using block disposes the syntax checker even when a check throws.
                using (ScriptEngine.SyntaxCheck sc = SetupSyntaxCheck(true, false))
                {
                    var currentScriptText = ((IMalScript)MalNode).ScriptText;

                    // The program must be updated before the export lists are read, since they
                    // come from this parse.
                    sc.UpdateProgram(currentScriptText);

                    ctr |= CheckDefinedSignals(sc.GetExportSignalNames());
                    // Both trigger checks request the export list separately and see the same
                    // parsed program.
                    ctr |= CheckDefinedTriggers(sc.GetExportTriggerNames());
                    ctr |= CheckDefinedTriggerGroups(sc.GetExportTriggerNames());
                }
            }
            catch (Exception)
            {
                ctr |= ConfigurationState.Warning;
            }
            return ctr;
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            // Nothing is written when export is not allowed; the empty string is returned on both
            // paths.
            if (!CanExport())
            {
                return string.Empty;
            }

            MalNode.SetCurrentOperation(Resources.CurrentOperationExportingScripts);

            // Produces a script element with a string name parameter and a scriptbody holding the
            // raw script text; tags are closed in reverse order of opening.
            iw.WriteOpenTag("script");
            iw.WriteParameter("name", MalNode.Name, DatalogParameterType.String);
            iw.WriteOpenTag("scriptbody");
            iw.WriteText(((IMalScript)MalNode).ScriptText);
            iw.WriteCloseTag("scriptbody");
            iw.WriteCloseTag("script");

            return string.Empty;
        }
    }
}
