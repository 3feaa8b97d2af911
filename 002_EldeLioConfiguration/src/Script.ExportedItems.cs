using System.Collections.Generic;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    /// <summary>
    /// The items a script exports (signals, triggers, trigger groups) kept as nodes below the script, and the
    /// script editor's callbacks.
    /// </summary>
    public partial class Script
    {
        private bool _exportItemsUpdated;

        /// <summary>
        /// True after the first signal or trigger update; nothing here resets it.
        /// </summary>
        private bool UpdatedExportItemsOnce()
        {
            return _exportItemsUpdated;
        }

        /// <summary>Each exported signal gets a ScriptSignal node below "ScriptSignals"; with RemoveOldScriptItems the others go.</summary>
        private void UpdateDefinedSignals(List<ScriptEngine.SyntaxCheck.ExportedSignal> signals)
        {
            _exportItemsUpdated = true;
            var group = GetOrAddGroup("ScriptSignals");
            foreach (var signal in signals)
            {
                // Existing nodes are matched by NamespaceSignal against the full name, so an
                // unchanged signal keeps its node. Every child of the group must carry a
                // ScriptSignal extension, or the cast throws.
                var node = group.ChildMalNodeList.Find(x => ((ScriptSignal)x.Extension).NamespaceSignal == signal.FullName) ?? group.AddComponent("ScriptSignal");
                ((ScriptSignal)node.Extension).FullName = signal.FullName;
                node.SetParameter("SampleRate", signal.SampleRate);
                // A null unit is stored as an empty string.
                node.SetParameter("PhysicalUnit", signal.Unit ?? string.Empty);
            }
            // Selects nodes whose NamespaceSignal matches no current signal. They are removed only
            // when RemoveOldScriptItems is set; otherwise they stay.
            RemoveOldItems(group, x => signals.All(s => s.FullName != ((ScriptSignal)x.Extension).NamespaceSignal));
        }

        /// <summary>
        /// Each exported trigger gets a ScriptTrigger node below "ScriptTriggers", each exported trigger group a
        /// ScriptTriggerGroup node below "ScriptTriggerGroups"; with RemoveOldScriptItems the others go.
        /// </summary>
        private void UpdateDefinedTrigger(List<ScriptEngine.SyntaxCheck.ExportedTrigger> triggers)
        {
            _exportItemsUpdated = true;
            var triggerNames = new List<string>();
            var groupNames = new List<string>();
            var triggerGroup = GetOrAddGroup("ScriptTriggers");
            var triggerGroupGroup = GetOrAddGroup("ScriptTriggerGroups");
            foreach (var trigger in triggers)
            {
                var isGroup = trigger.Type == "triggergroup";
                // Only enclosing quotes are trimmed: "'T1'" becomes "T1", while inner quotes stay.
                var name = trigger.Name.Trim('\'');
                var parent = isGroup ? triggerGroupGroup : triggerGroup;
                (isGroup ? groupNames : triggerNames).Add(name);
                // Looked up by trimmed name under the parent for its kind, and created when
                // missing. A trigger without groups keeps a null Groups array, not an empty one.
                var node = parent.ChildMalNodeList.Find(x => x.Name == name) ?? parent.AddComponent(isGroup ? "ScriptTriggerGroup" : "ScriptTrigger");
                node.Name = name;
                ((ScriptTrigger)node.Extension).TriggerType = trigger.Type;
                ((ScriptTrigger)node.Extension).Groups = trigger.Groups?.Select(x => x.Trim('\'')).ToArray();
            }
            RemoveOldItems(triggerGroup, x => !triggerNames.Contains(x.Name));
            RemoveOldItems(triggerGroupGroup, x => !groupNames.Contains(x.Name));
        }

        private IMalNode GetOrAddGroup(string typeName)
        {
            return MalNode.ChildMalNodeList.Find(x => x.TypeName == typeName) ?? MalNode.AddComponent(typeName);
        }

        private void RemoveOldItems(IMalNode group, System.Func<IMalNode, bool> isOld)
        {
            if (!RemoveOldScriptItems)
            {
                return;
            }
            // ToList takes a snapshot, so removing nodes does not alter the sequence being
            // enumerated.
            foreach (var node in group.ChildMalNodeList.Where(isOld).ToList())
            {
                group.RemoveComponent(node, false);
            }
        }

        /// <summary>A trigger of the project, not one of this script's own, with the given name.</summary>
        private IMalNode ExistingTrigger(string name)
        {
            // The ?. lets triggers outside any ScriptTriggers node pass, since null never equals
            // MalNode.
            return GetTriggerList().Find(x => x.Name == name && x.GetAncestorOfType("ScriptTriggers")?.ParentMalNode != MalNode);
        }

        /// <summary>A trigger group of the project, not one of this script's own, with the given name.</summary>
        private IMalNode ExistingTriggerGroup(string name)
        {
            return GetTriggerList().Find(x => x.Name == name && (x.TypeName == "TriggerGroup" || x.TypeName == "ScriptTriggerGroup")
                                             && x.GetAncestorOfType("ScriptTriggerGroups")?.ParentMalNode != MalNode);
        }

        private Dictionary<int, IMalScriptStyleSettings> GetStyleSettings()
        {
            return _styleSettings;
        }

        /// <summary>Keywords are shown in style 2, comments in style 1, strings in style 3, numbers in style 4.</summary>
        private Dictionary<string, int> GetRegexStyling()
        {
            // Keywords match only as whole words. A keyword listed twice makes ToDictionary throw.
            var styling = _keywords.ToDictionary(x => @"\b" + x + @"\b", x => 2);
            styling.Add(@"//.*$", 1);
            styling.Add(@"""[^""]*""", 3);
            styling.Add(@"\b\d+(\.\d+)?\b", 4);
            return styling;
        }

        /// <summary>The errors of a script text, one per line of the syntax check's messages ("line: message").</summary>
        private List<IMalScriptSyntaxCheckResult> PerformSyntaxCheck(string scriptText)
        {
            var results = new List<IMalScriptSyntaxCheckResult>();
            using (var syntaxCheck = SetupSyntaxCheck(true, false))
            {
                syntaxCheck.UpdateProgram(scriptText);
                foreach (var message in syntaxCheck.GetErrorMessages().Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries))
                {
                    var colon = message.IndexOf(':');
                    int line;
                    var hasLine = colon > 0 && int.TryParse(message.Substring(0, colon).Trim(), out line);
                    results.Add(new MalScriptSyntaxCheckResult
                    {
                        Line = hasLine ? int.Parse(message.Substring(0, colon).Trim()) : 0,
                        Message = hasLine ? message.Substring(colon + 1).Trim() : message.Trim()
                    });
                }
            }
            return results;
        }
    }
}
