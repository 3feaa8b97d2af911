using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using EldeLio.Configuration.Properties;
using CALVETIX.Configuration.MalApiEx.Types;
using CALVETIX.Configuration.MalApiEx.Types.Exceptions;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Visual.Controls;
using CALVETIX.Visual.Controls.FileOperations.Export;
using ScriptEngine.FormulaCreator;
using ScriptEngine.Parser;
using ScriptEngine.Scanner;
using static ScriptEngine.SyntaxCheck;
using SyntaxCheck = ScriptEngine.SyntaxCheck;
using SimpleScriptEditorLib;

namespace EldeLio
{
    public partial class Script : LoggerObject, ILicensedFeature, ISupportSubConfig, IPatchAfterLoad
    {
        /// <summary>
        /// PRQA S 6070 8 # Skipt MISRA idented function count because code readability decrease
        /// Add a signal reference to XML node (Script import interface), depends on the type hiarchy through MAL configuration.
        /// </summary>
        /// <param name="xml">Xml doc</param>
        /// <param name="sigInput">Parent node for import signal definition</param>
        /// <param name="sig">Signal which should be added to xml node</param>
        /// <returns>true = added it to xml node; false => ignored</returns>
        private static bool AddIndexedSignal(XmlDocument xml, XmlNode sigInput, LoggerObject sig)
        {
            // Writes a reference of the form name/unit/index/source. For example, a thermo signal
            // "T1" third below its parent on source "AIN1" gives "T1/AIN/2/AIN1". Types not listed
            // below return false and append nothing.
            string declarationName = sig.MalNode.Name;
            string technicalUnit;

            // Only certain signal types can be addigned as expected script export, due to technical restrictions!
            string dataSource = sig.MalNode.MalSystem.Name;
            if (sig is InternalSignal || sig is BusStatisticSignal)
            {
                technicalUnit = "IntLog";
            }
            else if (sig is VideoInSignal)
            {
                technicalUnit = "Video";
            }
            else if (sig is SignalDigitalIn)
            {
                technicalUnit = "DIN";
            }
            else if (sig is SignalDigitalOut)
            {
                technicalUnit = "DOUT";
            }
            else if (sig is SignalAnalogThermo)
            {
                technicalUnit = "AIN";
            }
            else if (sig is FormulaPacket)
            {
                technicalUnit = "CalcLog";
            }
            else
            {
                return false;
            }

            // Bus statistic signals already got "IntLog" above. Here only the source changes, to
            // the name of the nearest Connector ancestor; without one, nothing is written.
            if (sig is BusStatisticSignal)
            {
                // Busstatistics are stored under the CANIN connection node and they behaviors exactly same as AIN's so we simply overwrite the tricky data source connector name here so that this works.
                IMalNode canIn = sig.GetAncestorWithExtensionType(typeof(Connector));
                if (canIn == null)
                {
                    return false;
                }
                else
                {
                    dataSource = canIn.Name;
                }
            }
            // Zero-based position among the siblings, so reordering or deleting siblings changes
            // the written path.
            int globalListIndex = sig.MalNode.ParentMalNode.ChildMalNodeList.IndexOf(sig.MalNode);
            string path = $"{declarationName}/{technicalUnit}/{globalListIndex}/{dataSource}";
            sigInput.AppendChild(xml.CreateElement("reference")).InnerText = path;
            return true;
        }

        /// <summary>
        /// PRQA S 6070 7 # Skipt MISRA idented function count because code readability decrease
        /// Add a signal reference to XML node (Script import interface)
        /// </summary>
        /// <param name="xml">Xml doc</param>
        /// <param name="sigInput">Parent node for import signal definition</param>
        /// <param name="sig">Signal which should be added to xml node</param>
        private static void AddScriptSignal(XmlDocument xml, XmlNode sigInput, LoggerObject sig)
        {
            // The reference reads name/ScriptSignal/<name of the node two levels up>/<MalSystem
            // name>. Unlike the indexed form it holds no position, so moving siblings does not
            // change it.
            string declarationName = sig.MalNode.Name;
            string exportTriggerGroup = sig.MalNode.ParentMalNode.ParentMalNode.Name;
            string scriptName = sig.MalNode.MalSystem.Name;
            string path = $"{declarationName}/{"ScriptSignal"}/{exportTriggerGroup}/{scriptName}";
            sigInput.AppendChild(xml.CreateElement("reference")).InnerText = path;
        }

        /// <summary>
        /// Add a trigger reference to XML node (Script import interface)
        /// </summary>
        /// <param name="xml">Xml doc</param>
        /// <param name="xmlTriggersInput">Parent node for import trigger definition</param>
        /// <param name="filteredImpTriggers">List of import triggers</param>
        private static void AddInputTriggers(XmlDocument xml, XmlNode xmlTriggersInput,
            IEnumerable<string> filteredImpTriggers)
        {
            foreach (string t in filteredImpTriggers)
            {
                // Each trigger becomes its own triggerInput element holding a single name element.
                xmlTriggersInput.AppendChild(xml.CreateElement("triggerInput")).AppendChild(xml.CreateElement("name"))
                    .InnerText = t;
            }
        }

        /// <summary>
        /// Remove inverted commas from signal/trigger names
        /// </summary>
        /// <param name="fullName">Full name name including inverted comma's</param>
        /// <returns>Full name name excluding inverted comma's</returns>
        private static string StripInvertedCommas(string fullName)
        {
            // Removes every single quote, not only enclosing ones: "'Speed'" gives "Speed" and
            // "a'b" gives "ab".
            return fullName.Replace("'", "");
        }

        /// <summary>
        /// Remove namespace from signal/trigger name
        /// </summary>
        /// <param name="fullName">Full name including parent namespace (e.g. "Foo::Mode")</param>
        private static string StripNamespaceFromName(string fullName)
        {
            // Ordinal search, so the culture cannot affect matching of "::". Only the part after
            // the last separator counts: "A::B::C" gives "C".
            int lastIndexOf = fullName.LastIndexOf("::", StringComparison.Ordinal);

            if (lastIndexOf == -1)
            {
                // No namespace.
                return fullName;
            }

            if (fullName.Length > lastIndexOf + 2)
            {
                // Same as Substring(lastIndexOf + 2). In "Foo::Mode" the separator starts at 3, so
                // the result starts at 5 and is "Mode".
                return fullName.Substring(lastIndexOf + 2, fullName.Length - (lastIndexOf + 2));
            }
            else
            {
                // "::" is the last 2 chars - which is invalid!
                return string.Empty;
            }
        }

        /// <summary>
        /// Add output signal definition to XML doc
        /// </summary>
        /// <param name="xml">XML doc</param>
        /// <param name="sigOutput">Parent node of output signal definition</param>
        /// <param name="signalNames">Output signal names to add</param>
        private static void AddOutputSignals(XmlDocument xml, XmlNode sigOutput,
            IEnumerable<ExportedSignal> signalNames)
        {
            foreach (ExportedSignal t in signalNames)
            {
                // Each output gets name, an always empty description, unit and workingFrequency,
                // in this order.
                XmlNode xmlSigOut = sigOutput.AppendChild(xml.CreateElement("signalOutput"));
                xmlSigOut.AppendChild(xml.CreateElement("name")).InnerText = StripInvertedCommas(t.FullName);
                xmlSigOut.AppendChild(xml.CreateElement("description"));
                xmlSigOut.AppendChild(xml.CreateElement("unit")).InnerText = t.Unit;
                xmlSigOut.AppendChild(xml.CreateElement("workingFrequency")).InnerText =
                    t.SampleRate.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Add output trigger definition to XML doc
        /// </summary>
        /// <param name="xml">XML doc</param>
        /// <param name="trigOutput">Parent node of output trigger definition</param>
        /// <param name="triggerNames">Output trigger names to add</param>
        private static void AddOutputTriggers(XmlDocument xml, XmlNode trigOutput, IEnumerable<ExportedTrigger> triggerNames)
        {
            foreach (ExportedTrigger t in triggerNames)
            {
                XmlNode xmlTrigOut = trigOutput.AppendChild(xml.CreateElement("triggerOutput"));
                xmlTrigOut.AppendChild(xml.CreateElement("name")).InnerText = StripInvertedCommas(t.Name);
                xmlTrigOut.AppendChild(xml.CreateElement("description"));
                // Only the first group becomes the triggerGroup attribute. A trigger without
                // groups gets no attribute, and further groups are dropped.
                if (t.Groups.Count != 0)
                {
                    XmlAttribute attr = xml.CreateAttribute("triggerGroup");
                    attr.Value = StripInvertedCommas(t.Groups[0]);
                    // Attributes is null only for non-element nodes; CreateElement gives an
                    // element, so the attribute is set.
                    if (xmlTrigOut.Attributes != null)
                    {
                        xmlTrigOut.Attributes.SetNamedItem(attr);
                    }
                }
            }
        }

        public List<LoggerObject> CurrentExportedSignals
        {
            get
            {
                // Expects a child of type ScriptSignals, which GetOrAddGroup creates on the first
                // update. The result is a new list, so changing it leaves the tree unchanged.
                return MalNode.ChildMalNodeList.Find(
                            x => x.TypeName == "ScriptSignals").ChildExtensionList.Where(
                            s => s is ScriptSignal).Cast<LoggerObject>().ToList();
            }
        }

        public List<LoggerObject> CurrentExportedTriggers
        {
            get
            {
                // Expects a child of type ScriptTriggers, created by GetOrAddGroup on the first
                // update.
                return MalNode.ChildMalNodeList.Find(
                            x => x.TypeName == "ScriptTriggers").ChildExtensionList.Where(
                            s => s is ScriptTrigger).Cast<LoggerObject>().ToList();
            }
        }

        public List<LoggerObject> CurrentExportedTriggerGroups
        {
            get
            {
                // A shared ScriptsTriggerGroupsGroup next to the script takes precedence over the
                // script's own ScriptTriggerGroups node. It holds the groups of every script, so
                // only those whose DefinedScript equals this script's name are returned.
                IMalNode groupLocation = MalNode.ChildMalNodeList.Find(
                    x => x.TypeName == "ScriptTriggerGroups");
                IMalNode groupRemotelyLocated = MalNode.ParentMalNode.ChildMalNodeList.Find(
                    x => x.TypeName == "ScriptsTriggerGroupsGroup");
                if (groupRemotelyLocated != null)
                {
                    groupLocation = groupRemotelyLocated;
                }
                if (groupLocation == null)
                {
                    // Neither location exists: the result is an empty list rather than null.
                    return new List<LoggerObject>();
                }
                return groupLocation.ChildExtensionList.Where(
                    s => (s is ScriptTriggerGroup) && (s as ScriptTriggerGroup).DefinedScript == MalNode.Name).Cast
                    <LoggerObject>()
                    .ToList();
            }
        }

        public string ValidateScriptBeforeFederExchangeXmlExport()
        {
            using (SyntaxCheck syn = SetupSyntaxCheck(true, false))
            {
                if (syn == null)
                {
                    return Resources.ScriptFederXmlExportInternalError;
                }

                syn.UpdateProgram(((IMalScript)MalNode).ScriptText);
                string result = syn.GetErrorMessages();
                // Syntax errors are only shown to the user; a non-empty return value comes only
                // from a missing checker.
                if (result.Length > 0)
                {
                    IPEMessageBox.Show(Resources.ScriptFederXmlExportSyntaxCheckFail + "\r\n" + result,
                        Resources.ScriptFederXmlExportSyntaxCheckFail);
                }
            }
            return string.Empty;
        }

        public string ExportFederScriptExchangeXml(string filename)
        {
            // Export the user script as an exchange XML. Workflow:
            //   1) Collect all needed meta-data (unit, description, comment...)
            //   2) Get parsed results from the syntax checker (used input signals/trigger, defined output signals/triggers).
            //   3) Only export those signals/triggers which are actually used. This reduces the file size drastically since
            //      a typical EoL script will not use 95% of the ECU output signals!
            //   4) Do not export any internal virtual placeholder signals (e.g. module, measuring point or bus statistic signals).
            //   5) XML created and written to the given file
            try
            {
                XmlDocument xml = new XmlDocument();
                // The declaration must be the document's first node. The root is appended after it
                // at the end, once all its children are built.
                xml.AppendChild(xml.CreateXmlDeclaration("1.0", "UTF-8", null));

                XmlElement scriptElement = xml.CreateElement("scriptElement");
                scriptElement.SetAttribute("xmlns:xsi","http://www.w3.org/2001/XMLSchema-instance");
                scriptElement.AppendChild(xml.CreateElement("name")).InnerText = MalNode.Name;
                scriptElement.AppendChild(xml.CreateElement("description")).InnerText =
                    ((IMalScript)MalNode).Comment;
                
                XmlNode dt = scriptElement.AppendChild(xml.CreateElement("creationDate"));
                // Stored in UTC as date, "T", time with milliseconds and a trailing "Z". The
                // import copies this text unchanged into ExternalSource.
                dt.InnerText = DateTime.Now.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ");

                XmlNode xmlSrc = scriptElement.AppendChild(xml.CreateElement("sourceCode"));
                // CDATA keeps the script text unescaped; the import reads it back as the first
                // child of sourceCode.
                XmlCDataSection xCdata = xml.CreateCDataSection(((IMalScript)MalNode).ScriptText);
                xmlSrc.AppendChild(xCdata);

                HashSet<string> usedImpSignals = new HashSet<string>();
                HashSet<string> usedImpTriggers = new HashSet<string>();
                List<ExportedSignal> exportedSignalNames;
                List<ExportedTrigger> exportedTriggerNames;
                // All parsed lists are taken out inside the block, because the checker is disposed
                // at its end.
                using (SyntaxCheck syn = SetupSyntaxCheck(true, false))
                {
                    if (syn == null)
                    {
                        return Resources.ScriptFederXmlExportInternalError;
                    }

                    syn.UpdateProgram(((IMalScript)MalNode).ScriptText);
                    List<string> impSignalNames = syn.GetUsedImportSignalNames();
                    for (int i = 0; i < impSignalNames.Count; i++)
                    {
                        // Project signals are matched by node name only, so the namespace and the
                        // quotes go: "'Bus::Speed'" becomes "Speed'" and then "Speed".
                        string lastComponent = StripNamespaceFromName(impSignalNames.ElementAt(i));
                        lastComponent = StripInvertedCommas(lastComponent);
                        usedImpSignals.Add(lastComponent);
                    }

                    List<string> impTriggerNames = syn.GetUsedImportTriggerNames();
                    for (int i = 0; i < impTriggerNames.Count; i++)
                    {
                        // Trigger names keep their namespace; only quotes are removed.
                        usedImpTriggers.Add(StripInvertedCommas(impTriggerNames.ElementAt(i)));
                    }

                    exportedSignalNames = syn.GetExportSignalNames();
                    exportedTriggerNames = syn.GetExportTriggerNames();
                }

                // Matching by name alone can pick several project signals with the same name, for
                // example one per bus. The loop below keeps the first one.
                List<LoggerObject> impSignalsHandle = SignalItems(false).Where(sig =>
                    usedImpSignals.Contains(sig.MalNode.Name) &&
                    IsUsableFederScriptExchangeXmlExportSignalType(sig)).ToList();
                HashSet<string> nameDuplicateCheck = new HashSet<string>();
                for (int i = 0; i < impSignalsHandle.Count; i++)
                {
                    if (nameDuplicateCheck.Contains(impSignalsHandle[i].MalNode.Name))
                    {
                        impSignalsHandle.RemoveAt(i);
                        // Steps back so the element that RemoveAt moved into slot i is checked
                        // too.
                        i--;
                    }
                    else
                    {
                        nameDuplicateCheck.Add(impSignalsHandle[i].MalNode.Name);
                    }
                }

                // Trigger groups are left out on both sides: as imported triggers here, and as
                // exported ones in the next line.
                List<string> impTriggersHandle = TriggerItems(false).Where(trig =>
                    usedImpTriggers.Contains(trig.MalNode.Name) &&
                    IsUsableFederScriptExchangeXmlExportTriggerType(trig)).Select(x => x.MalNode.Name).ToList();
                List<ExportedTrigger> expTrigOutput = exportedTriggerNames.Where(IsUsableFederScriptExchangeXmlExportTriggerType).ToList();

                // A section element is written only when it has entries. A script that uses and
                // defines nothing yields just name, description, creationDate and sourceCode.
                if (impSignalsHandle.Count != 0)
                {
                    // Add all import signals & triggers used within the script to XML files.
                    XmlElement xmlInputSignals = xml.CreateElement("signalsInput");
                    scriptElement.AppendChild(xmlInputSignals);
                    // writeDirect is true, so each reference holds only the signal's node name,
                    // not the path built by WriteFullSignalPath.
                    AddInputSignals(xml, xmlInputSignals, impSignalsHandle, true);
                }

                if (impTriggersHandle.Count != 0)
                {
                    XmlElement xmlInputTriggers = xml.CreateElement("triggersInput");
                    scriptElement.AppendChild(xmlInputTriggers);
                    AddInputTriggers(xml, xmlInputTriggers, impTriggersHandle);
                }

                if (exportedSignalNames.Count != 0)
                {
                    XmlElement xmlOutputSignals = xml.CreateElement("signalsOutput");
                    scriptElement.AppendChild(xmlOutputSignals);
                    AddOutputSignals(xml, xmlOutputSignals, exportedSignalNames);
                }

                if (expTrigOutput.Count != 0)
                {
                    XmlElement xmlOutputTriggers = xml.CreateElement("triggersOutput");
                    scriptElement.AppendChild(xmlOutputTriggers);
                    AddOutputTriggers(xml, xmlOutputTriggers, expTrigOutput);
                }

                xml.AppendChild(scriptElement);
                XmlTextWriter wr = new XmlTextWriter(filename, Encoding.UTF8) {Indentation = 1, Formatting = Formatting.Indented};
                xml.WriteContentTo(wr);

                // Unlike other file writer which use IODirector.xxx approach.
                // Seems that XmlTextWriter does not work properly with it and
                // IODirector.OpenWrite = destroys the XML output completely.
                wr.Flush();
                wr.Close();
            }
            catch (Exception ex)
            {
                // Any failure, including file access, comes back as the exception text. An empty
                // string means the file was written.
                return ex.ToString();
            }
            return string.Empty;
        }

        private void InitIMalScript()
        {
            // The editor callbacks are hooked up only when the node is a script node; otherwise
            // nothing is set.
            if (MalNode is IMalScript)
            {
                ((IMalScript) MalNode).GetAutoCompletionList = GetAutoCompletionList;
                ((IMalScript) MalNode).GetMenuConfiguration = GetMenuConfiguration;
                ((IMalScript) MalNode).GetStyleSettings = GetStyleSettings;
                ((IMalScript) MalNode).GetRegexStyling = GetRegexStyling;
                ((IMalScript) MalNode).PerformSyntaxCheck = PerformSyntaxCheck;

                // Comment configuration
                ((IMalScript) MalNode).CommentPrefixSingleLine = "//";
                ((IMalScript) MalNode).CommentPrefixMultiLine = "/*";
                ((IMalScript) MalNode).CommentPostfixMultiLine = "*/";
            }
        }

        [ExcludeFromCodeCoverage]
        private List<string> GetAutoCompletionList()
        {
            // Returns the keyword list itself, not a copy, so editing the result edits _keywords.
            return _keywords;
        } //getAutoCompletionList

        [ExcludeFromCodeCoverage]
        private byte[] GetImageAsByteArray(Image image)
        {
            byte[] result = null;
            using (MemoryStream ms = new MemoryStream())
            {
                // Note: With Format as Exif, result length was different from the input stream --> but needs to be same --> as long as some receiver loads this image, it needs to be exact
                image.Save(ms, System.Drawing.Imaging.ImageFormat.Icon);
                result = ms.ToArray();
            }
            return result;
        }
    }
}
