/*
 * Handles a script node's lifecycle in the configuration tree and moves script text in and out of
 * files. Trigger groups are linked to a script through a definedScript parameter that holds the
 * script's name, inside the ScriptsTriggerGroupsGroup node that sits beside the script. Renames,
 * activation changes and deletion are passed on to those groups through that parameter, and
 * PatchAfterLoad moves trigger groups once kept under the script into the shared group. Import
 * reads plain text in ISO-8859-1 or an XML exchange document. Helpers write slash-separated signal
 * reference paths into an XML document for export.
 */
using EldeLio.Configuration.HelperClasses;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Base;
using CALVETIX.Visual.Controls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Properties = EldeLio.Configuration.Properties;

namespace EldeLio
{
    public partial class Script : LoggerObject, ILicensedFeature, ISupportSubConfig, IPatchAfterLoad
    {
        #region Scriptedit Referenzen 

        //--The style constants for the Lexer--
        const int STYLE_DEFAULT = 0;
        const int STYLE_COMMENT = 1;
        const int STYLE_KEYWORD = 2;
        const int STYLE_QUOTATION = 3;
        const int STYLE_REPLACEABLE = 4;
        const int STYLE_FUNCTION = 5;
        const int STYLE_OPERATOR = 6;
        const int STYLE_STRUCTURE = 7;
        #endregion

        /// <summary>
        /// Copied from the system-level option Option_RemoveOldScriptItemsOnUpdate in both
        /// InitAfterUserCreate and InitAfterLoad, so it follows the system setting at the time the
        /// node is created or loaded.
        /// </summary>
        public bool RemoveOldScriptItems = false;

        /// <summary>
        /// Sets Active on the nodes collected under this script plus every node below the trigger
        /// group container whose definedScript equals this script's current name. It reads
        /// MalNode.ParentMalNode without a null check, so it needs the script to be attached to a
        /// parent.
        /// </summary>
        public void ChangeActiveStateOfAllScriptMalNodes(bool state)
        {
            var allNodes = GetAllChildNodesFlat(MalNode, false);
            var scriptTrigger = MalNode.ParentMalNode.ChildMalNodeList.Find((x) => x.TypeName == "ScriptsTriggerGroupsGroup");
            if (scriptTrigger != null)
            {
                var scriptTrigSubs = GetAllChildNodesFlat(scriptTrigger, false);
                // The as-cast gives null for a missing or non-string parameter, and null never
                // equals a node name, so such nodes are left out.
                allNodes.AddRange(scriptTrigSubs.Where((x) => x.GetParameter("definedScript") as string == this.MalNode.Name));
            }
            allNodes.ForEach((x) => { x.Active = state; });

        }

        /// <summary>
        /// Only direct children of ScriptsTriggerGroupsGroup are renamed; previousName must be the
        /// old script name exactly, since the comparison is a case-sensitive string equality.
        /// </summary>
        public void ChangeTriggerGroupScriptNames(string previousName, string newName)
        {
            var allNodes = MalNode.ParentMalNode.ChildMalNodeList;
            var scriptTrigger = allNodes.Find((x) => x.TypeName == "ScriptsTriggerGroupsGroup");
            if (scriptTrigger == null) return;
            var relevSubs = scriptTrigger.ChildMalNodeList.Where((x) => (String)x.GetParameter("definedScript") == previousName);
            foreach (var item in relevSubs)
            {
                item.SetParameter("definedScript", newName);
            }
        }
        /// <summary>
        /// These four lists are readable from outside but can only be replaced from inside the
        /// class.
        /// </summary>
        private List<ScriptEngine.SyntaxCheck.ExportedSignal> _lastExportedSignals;
        public List<ScriptEngine.SyntaxCheck.ExportedSignal> LastExportedSignals { get { return _lastExportedSignals; } private set { _lastExportedSignals = value; } }


        private List<ScriptEngine.SyntaxCheck.ExportedTrigger> _lastExportedTriggers;
        public List<ScriptEngine.SyntaxCheck.ExportedTrigger> LastExportedTriggers { get { return _lastExportedTriggers; } private set { _lastExportedTriggers = value; } }

        private List<string> _lastUsedImportSignals;
        public List<string> LastUsedImportSignals { get { return _lastUsedImportSignals; } private set { _lastUsedImportSignals = value; } }

        private List<string> _lastUsedImportTriggers;
        public List<string> LastUsedImportTriggers { get { return _lastUsedImportTriggers; } private set { _lastUsedImportTriggers = value; } }


        /// <summary>
        /// The bitwise OR never short-circuits, so all three checks always run. Any flag one of
        /// them reports survives into the combined state that CheckScriptsUpdateTreeElements
        /// compares against Ok.
        /// </summary>
        public ConfigurationState PerformBasicSyntaxCheckElementUpdate()
        {
            return ConfigurationState.Ok | CheckScriptName() | CheckScriptEmpty() | CheckScriptProgramText(true);
        }

        public override void InitAfterUserCreate()
        {
            // Gives the new script an import priority unique among the sibling elements before the
            // name is made unique and the base initialisation runs.
            Helper.SetUniqueImportPriority(MalNode, Helper.PrioritySortableChildElements(MalNode.ParentMalNode));
            RemoveOldScriptItems = ((LoggerObject)((IMalNode)MalNode.MalSystem).Extension).Option_RemoveOldScriptItemsOnUpdate;
            InitIMalScript();
            ModifyName(NodeSearchMode.Local);
            base.InitAfterUserCreate();
        }

        /// <summary>
        /// Unlike InitAfterUserCreate, the base initialisation runs first here and priorities are
        /// recomputed for every sibling rather than assigned to this node alone.
        /// </summary>
        public override void InitAfterLoad()
        {
            base.InitAfterLoad();
            RemoveOldScriptItems = ((LoggerObject)((IMalNode)MalNode.MalSystem).Extension).Option_RemoveOldScriptItemsOnUpdate;
            InitIMalScript();
            Helper.UpdatePriorityForChildren(MalNode.ParentMalNode);
            // A script loaded as inactive pushes that state onto its child nodes and its trigger
            // groups, so they match the script right after loading.
            if (!MalNode.Active)
            {
                ChangeActiveStateOfAllScriptMalNodes(false);
            }
        }

        /// <summary>
        /// Entfernen der abhängigen Objekte
        /// </summary>
        public override void CleanupBeforeUserDelete()
        {
            base.CleanupBeforeUserDelete();
            // Moves the script to the last position among its siblings before its trigger groups
            // and children are cleaned up.
            MalNode.ParentMalNode.MoveComponent(MalNode, MalNode.ParentMalNode.ChildMalNodeList.Count - 1);
            // Trigger groups are matched by the script's name, so every group whose definedScript
            // equals it is removed together with the script.
            IMalNode triggerParent = MalNode.ParentMalNode.ChildMalNodeList.Find((x) => x.TypeName == "ScriptsTriggerGroupsGroup");
            if (triggerParent != null)
            {
                foreach (var item in triggerParent.ChildMalNodeList.Where((x) => (string)x.GetParameter("definedScript") == this.MalNode.Name))
                {
                    triggerParent.RemoveComponent(item);
                }
            }
            CleanupBeforeUserDeleteForChildren();
        }

        #region FeatureMassres
        public bool PatchingDone { get; private set; }
        /// <summary>
        /// Works only when a TriggerForStorage link container already holds links to both the old
        /// and the new node. If both links are TimelogTriggerGroupLink, the old link's parameters
        /// are copied onto the new one; otherwise nothing is transferred.
        /// </summary>
        private void TransferScriptTriggerReferences(IMalNode oldNode, IMalNode newNode)
        {
            foreach (var item in CustomLinkManager.GetLinkContainerNodes(oldNode, CustomLinkType.TriggerForStorage))
            {
                var oldNodeRef = item.ChildMalNodeList.Find((x) => ((CustomLink)x.Extension).LinkTargetNode == oldNode);
                var newNodeRef = item.ChildMalNodeList.Find((x) => ((CustomLink)x.Extension).LinkTargetNode == newNode);
                if (oldNodeRef != null && newNodeRef != null)
                {
                    if ((oldNodeRef.Extension as TimelogTriggerGroupLink) != null && newNodeRef.Extension as TimelogTriggerGroupLink != null)
                    {
                        ((TimelogTriggerGroupLink)oldNodeRef.Extension).TransferParameters(oldNodeRef, newNodeRef);
                    }
                }
            }
        }
        /// <summary>
        /// Migrates trigger groups from older layouts. First it drops an obsolete ScriptMethods
        /// child, then it makes sure the shared ScriptsTriggerGroupsGroup sibling exists, and
        /// finally it moves trigger groups from the ScriptTriggers and ScriptTriggerGroups children
        /// into it. PatchingDone is set on both exit paths.
        /// </summary>
        public void PatchAfterLoad(int major, int minor, int revision)
        {
            var methods = MalNode.ChildMalNodeList.Find((x) => x.TypeName == "ScriptMethods");
            if (methods != null)
            {
                MalNode.RemoveComponent(methods);
            }
            // A script with no parent has no sibling container to migrate into, so patching ends
            // after the ScriptMethods cleanup.
            if(MalNode.ParentMalNode == null)
            {
                PatchingDone = true;
                return;
            }
            IMalNode scriptTriggerGroups = MalNode.ParentMalNode.ChildMalNodeList.Find((x) => x.TypeName == "ScriptsTriggerGroupsGroup");
            if (scriptTriggerGroups == null)
            {
                scriptTriggerGroups = MalNode.ParentMalNode.AddComponent("ScriptsTriggerGroupsGroup");
            }
            var oldSts = MalNode.ChildMalNodeList.Find((x) => x.TypeName == "ScriptTriggers");
            if (oldSts != null)
            {
                // ToList takes a snapshot, because the loop removes items from the very collection
                // it would otherwise be reading. Only script triggers of type triggergroup are
                // moved; other script triggers stay under ScriptTriggers.
                var allSts = oldSts.ChildMalNodeList.Where((x) => ((ScriptTrigger)x.Extension).ScriptTriggerType == ScriptTrigger.TriggerTypes.triggergroup).ToList();
                foreach (var item in allSts)
                {
                    // If the shared container already has a group of the same name, no copy is
                    // made and no links are transferred, but the old item is still removed.
                    if (!scriptTriggerGroups.ChildMalNodeList.Any((x) => (x.Name == item.Name)))
                    {
                        var newST = scriptTriggerGroups.AddComponent("ScriptTriggerGroup");
                        newST.Name = item.Name;
                        newST.Comment = item.Comment;
                        newST.ExternalSource = item.ExternalSource;
                        newST.SetParameter("definedScript", MalNode.Name);
                        TransferScriptTriggerReferences(item, newST);
                    }
                    oldSts.RemoveComponent(item);
                }
            }
            var oldST = MalNode.ChildMalNodeList.Find((x) => x.TypeName == "ScriptTriggerGroups");
            if (oldST != null)
            {
                foreach (var item in oldST.ChildMalNodeList)
                {
                    if (!scriptTriggerGroups.ChildMalNodeList.Any((x) => (x.Name == item.Name)))
                    {
                        var newST = scriptTriggerGroups.AddComponent("ScriptTriggerGroup");
                        newST.Name = item.Name;
                        newST.Comment = item.Comment;
                        newST.ExternalSource = item.ExternalSource;
                        // Copies every parameter the new group declares from the old item;
                        // definedScript is set afterwards so it always points to this script,
                        // whatever value was copied.
                        foreach (var parameterName in newST.GetParameterList())
                        {
                            newST.SetParameter(parameterName, item.GetParameter(parameterName));
                        }
                        newST.SetParameter("definedScript", MalNode.Name);
                        TransferScriptTriggerReferences(item, newST);
                    }
                    oldST.RemoveComponent(item);
                }
                // Unlike ScriptTriggers, the emptied ScriptTriggerGroups container is removed as
                // well.
                MalNode.RemoveComponent(oldST);
            }
            PatchingDone = true;
        }

        /// <summary>
        /// Constant identifier this script feature reports through ILicensedFeature.
        /// </summary>
        public string LicenceIdentifier
        {
            get
            {
                return "SCRIPT_ENG";
            }
        }
        #endregion

        #region EventHandlers
        /// <summary>
        /// Reruns the basic checks whenever the script text changes; the returned state is
        /// discarded here.
        /// </summary>
        public void NotificationPropertyScriptText(string newValue)
        {
            PerformBasicSyntaxCheckElementUpdate();
        }

         public void NotificationPropertyActive(bool newValue)
        {
            ChangeActiveStateOfAllScriptMalNodes(newValue);
        }

        /// <summary>
        /// Passes the old name (PreviousName) together with the new one so that trigger groups
        /// still pointing to the old name are redirected.
        /// </summary>
        public void NotificationPropertyName(string newValue)
        {
            ChangeTriggerGroupScriptNames(PreviousName, newValue);
        }
        #endregion

        #region HelpMassres

        /// <summary>
        /// Checks every Script node in the array without stopping at the first failure, so each one
        /// gets its state refreshed. Non-script nodes are ignored, and an empty array returns true.
        /// </summary>
        public bool CheckScriptsUpdateTreeElements(IMalNode[] nodes)
        {
            bool res = true;
            foreach (var item in nodes)
            {
                if (item.Extension is Script)
                {
                    if (((Script)item.Extension).PerformBasicSyntaxCheckElementUpdate() != ConfigurationState.Ok)
                    {
                        res = false;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Import function for DATALOG scripts
        /// </summary>
        /// <param name="filename"></param>
        /// <returns>Error message, or string.empty if succeded</returns>
        public string ImportDatalogScript(string filename)
        {
            // The whole file is read as ISO-8859-1 and replaces the script text. On any exception
            // the full exception text is returned instead of a short message.
            string errorString = string.Empty;
            try
            {
                ((IMalScript)MalNode).ScriptText = File.ReadAllText(filename, System.Text.Encoding.GetEncoding("ISO-8859-1"));
            }
            catch (Exception e)
            {
                errorString = e.ToString();
            }
            return errorString;
        }

        /// <summary>
        /// Returns an empty string on success, the wrong-format resource text if the reader cannot
        /// read a first node, or the exception text. The out document is always assigned, so on
        /// failure it is an empty XmlDocument.
        /// </summary>
        static private string ReadFederXmlScript(string filename, out XmlDocument xml)
        {
            string res = string.Empty;
            xml = new XmlDocument();
            try
            {
                XmlTextReader reader = new XmlTextReader(filename);
                // With no resolver, external resources the file refers to are not fetched while
                // parsing.
                reader.XmlResolver = null;
                if (!reader.Read())
                {
                    return Properties.Resources.ScriptFederXmlImportWrongFileFormat;
                }
                xml = new XmlDocument();
                xml.Load(reader);
            }
            catch (Exception e)
            {
                res = e.ToString();
            }
            return res;
        }

        /// <summary>
        /// Checks from file if name differs, if yes asks user to overwrite
        /// </summary>
        /// <param name="xml"></param>
        /// <returns>true if user wants to overwrite, false otherwise</returns>
        private bool CheckScriptOverwriteAble(XmlNode xml)
        {
            // Defaults to Yes, so a file whose name matches, or that has no name element, counts
            // as overwritable. Each differing name element shows the dialog again and the last
            // answer wins.
            var res = DialogResult.Yes;
            foreach (XmlNode xmlScriptItem in xml.ChildNodes)
            {
                for (int i = 0; i < xmlScriptItem.ChildNodes.Count; i++)
                {
                    var child = xmlScriptItem.ChildNodes[i];
                    if (child.Name == "name")
                    {
                        if (MalNode.Name != child.InnerText)
                        {
                            res = IPEMessageBox.Show(Properties.Resources.DialogTextScriptDifferentNameOverwrite, Properties.Resources.DialogTitleScriptDifferentNameOverwrite, MessageBoxButtons.YesNo);
                        }
                    }
                }
            }
            return res == DialogResult.Yes;
        }

        /// <summary>
        /// Returns the read error text, a single space when the user declines the name change, or
        /// null when the import can go ahead.
        /// </summary>
        public string ValidateFederImportScriptParameters(string filename, IMalSelection sel)
        {
            var r = ReadFederXmlScript(filename, out XmlDocument xml);
            if (!string.IsNullOrEmpty(r))
            {
                return r;
            }
            if (!CheckScriptOverwriteAble(xml))
            {
                return " ";
            }
            return null;
        }

        /// <summary>
        /// Import function for calvetix exchange xml
        /// </summary>
        /// <param name="xml"></param>
        public string ImportFederScriptExchangeXml(XmlDocument xml)
        {
            string res = string.Empty;
            bool found = false;
            // XmlDocument.ChildNodes holds at most one element, the root, so the file's root must
            // be a scriptElement that has children for anything to be imported.
            foreach (XmlNode xmlScriptItem in xml.ChildNodes)
            {
                if (xmlScriptItem.Name != "scriptElement") continue;
                if (!xmlScriptItem.HasChildNodes) continue;
                found = true;
                for (int i = 0; i < xmlScriptItem.ChildNodes.Count; i++)
                {
                    // Maps name to Name, description to Comment, creationDate to ExternalSource
                    // and sourceCode to the script text. Other child elements are ignored, and
                    // fields missing from the file keep their current values.
                    var child = xmlScriptItem.ChildNodes[i];
                    if (child.Name == "name")
                    {
                        MalNode.Name = child.InnerText;
                    }
                    else if (child.Name == "description")
                    {
                        MalNode.Comment = child.InnerText;
                    }
                    else if (child.Name == "creationDate")
                    {
                        MalNode.ExternalSource = child.InnerText;
                    }
                    else if (child.Name == "sourceCode")
                    {
                        // Takes the text of the first child node of sourceCode, for example a
                        // CDATA section; an empty sourceCode leaves the script text unchanged.
                        if (child.FirstChild != null) ((IMalScript)MalNode).ScriptText = child.FirstChild.InnerText;
                    }
                }

            }
            if (!found)
            {
                res = Properties.Resources.ScriptFederXmlImportWrongFileFormat;
            }
            return res;
        }

        /// <summary>
        /// Import function for calvetix exchange xml
        /// </summary>
        /// <param name="filename"></param>
        /// <returns>empty string if succesful, error string otherwise</returns>
        public string ImportFederScriptExchangeXml(string filename)
        {
            // The try also wraps the import step, so exceptions raised while assigning node
            // properties come back as text, just like read errors.
            string res = string.Empty;
            try
            {
                var readError = ReadFederXmlScript(filename, out XmlDocument xml);
                if (string.IsNullOrEmpty(readError))
                {
                    res = ImportFederScriptExchangeXml(xml);
                }
                else
                {
                    res = readError;
                }
            }
            catch (Exception e)
            {
                res = e.ToString();
            }
            return res;
        }


        public string ExportDatalogScript(string filename)
        {
            string errorString = string.Empty;
            try
            {
                // Writes with the ISO-8859-1 encoding, so characters outside that range cannot be
                // written as themselves and go through the encoding's replacement fallback.
                File.WriteAllText(filename, ((IMalScript)MalNode).ScriptText, System.Text.Encoding.GetEncoding("ISO-8859-1"));
            }
            catch (Exception e)
            {
                errorString = e.ToString();
            }
            return errorString;
        }


        /// <summary>
        /// Whitelist of signal extension types accepted for the exchange XML export; any other
        /// type, and null, returns false.
        /// </summary>
        private static bool IsUsableFederScriptExchangeXmlExportSignalType(LoggerObject sig)
        {
            if (sig is SignalCanDbBase) return true;
            if (sig is SignalLin) return true;
            if (sig is SignalFlexRay) return true;
            if (sig is SignalSomeIp) return true;
            if (sig is EcuSignalDaqList) return true;
            if (sig is UdsChannel) return true;
            if (sig is GpsSignal) return true;
            if (sig is InternalSignal) return true;
            if (sig is BusStatisticSignal) return true;
            if (sig is VideoInSignal) return true;
            if (sig is SignalDigitalIn) return true;
            if (sig is SignalDigitalOut) return true;
            if (sig is SignalAnalogThermo) return true;
            if (sig is FormulaPacket) return true;
            if (sig is ScriptSignal) return true;
            if (sig is SignalAlias) return true;
            if (sig is EcuSignalStatus) return true;
            //signal nicht kompatibel
            return false;
        }


        /// <summary>
        /// Excludes only trigger groups and script triggers of type triggergroup. Everything else,
        /// null included, is reported as compatible.
        /// </summary>
        private static bool IsUsableFederScriptExchangeXmlExportTriggerType(LoggerObject trig)
        {
            if (trig is TriggerGroup) return false;
            if (trig is ScriptTrigger && ((ScriptTrigger)trig).ScriptTriggerType == ScriptTrigger.TriggerTypes.triggergroup) return false;
            //trigger type compatible
            return true;
        }

        private static bool IsUsableFederScriptExchangeXmlExportTriggerType(ScriptEngine.SyntaxCheck.ExportedTrigger trig)
        {
            // Compares against the enum member's name with case-sensitive string equality, so the
            // exported Type must spell it exactly.
            if (trig.Type == ScriptTrigger.TriggerTypes.triggergroup.ToString()) return false;
            //trigger type compatible
            return true;
        }

        /// <summary>
        /// Picks the reference format by signal type. A SignalCanDbBase that is not a SignalCanDb
        /// gets false from AddMessageSignal, and script signals always report success.
        /// </summary>
        static private bool WriteFullSignalPath(XmlDocument xml, XmlNode sigInput, LoggerObject sig)
        {
            if (sig is SignalCanDbBase || sig is SignalLin || sig is SignalFlexRay || sig is SignalSomeIp)
            {
                return AddMessageSignal(xml, sigInput, sig);
            }
            else if (sig is EcuSignalDaqList || sig is UdsChannel)
            {
                return AddEcuSignal(xml, sigInput, sig);
            }
            else if (sig is GpsSignal || sig is InternalSignal || sig is BusStatisticSignal || sig is VideoInSignal || sig is SignalDigitalIn || sig is SignalDigitalOut || sig is SignalAnalogThermo
              || sig is FormulaPacket)
            {
                return AddIndexedSignal(xml, sigInput, sig);
            }
            else if (sig is ScriptSignal)
            {
                AddScriptSignal(xml, sigInput, sig);
                return true;
            }
            return false;
        }

        private void AddInputSignals(XmlDocument xml, XmlNode xmlSignalsInput, IEnumerable<LoggerObject> sigItems, bool writeDirect)
        {
            foreach (var signalItem in sigItems)
            {
                // The signalInput element is appended before its content is built, so it stays in
                // the output even when WriteFullSignalPath writes no reference.
                var sigInput = xml.CreateElement("signalInput");
                xmlSignalsInput.AppendChild(sigInput);
                // Direct mode writes just the node name; otherwise the full path built by
                // WriteFullSignalPath is used.
                if (writeDirect)
                {
                    var sn = xml.CreateElement("reference");
                    sn.InnerText = signalItem.MalNode.Name;
                    sigInput.AppendChild(sn);
                }
                else
                {
                    WriteFullSignalPath(xml, sigInput, signalItem);
                }
            }
        }

        /// <summary>
        /// Builds "signal/sender/message/address/connector/A2L file" for bus signals. The signal
        /// needs both a Connector ancestor and an IMalEcu ancestor, or false is returned before any
        /// element is written.
        /// </summary>
        static private bool AddMessageSignal(XmlDocument xml, XmlNode sigInput, LoggerObject sig)
        {
            var sn = sig.MalNode.Name;
            IMalNode conn = sig.GetAncestorWithExtensionType(typeof(Connector));
            IMalEcu ecu = sig.MalNode.GetAncestorOfType(typeof(IMalEcu)) as IMalEcu;
            // Format item for the address slot, index 3. FlexRay appends the base cycle and
            // repetition, and SOME/IP replaces it with hex output.
            var fmtCanId = "{3}";
            if (conn == null || ecu == null) return false;
            var connName = conn.Name;
            var a2lFileName = ecu.A2LFile;
            uint frAddr;
            string messageName;
            string msgSender;
            string msgSource;
            if (sig is SignalCanDb)
            {
                var m = ((SignalCanDb)sig).MalNode.ParentMalNode as IMalMessageCanDb;
                if (m == null) return false;
                frAddr = m.CanID;
                messageName = m.Name;
                msgSender = m.Sender;
            }
            else if (sig is SignalLin)
            {
                var m = sig.MalNode.ParentMalNode as IMalMessageCanDb;
                if (m == null) return false;
                frAddr = m.CanID;
                messageName = m.Name;
                msgSender = m.Sender;
            }
            else if (sig is SignalFlexRay)
            {
                // A FlexRay signal may sit directly under its frame or one level deeper, so the
                // parent is tried first and then the grandparent.
                var msg = sig.MalNode.ParentMalNode as IMalFrameFlexRay ?? sig.MalNode.ParentMalNode.ParentMalNode as IMalFrameFlexRay;
                if (msg == null) return false;
                frAddr = msg.FrameID;
                fmtCanId += $"_{msg.BaseCycle}_{msg.CycleRepetition}";
                messageName = msg.Name;
                msgSender = msg.Sender;
            }
            else if (sig is SignalSomeIp)
            {
                var msg = sig.MalNode.ParentMalNode as IMalMessageSomeIp;
                var trans = (IMalTransportLayerSomeIp)sig.GetAncestorWithExtensionType(typeof(EcuTransportLayerSomeIp));
                if (msg == null || trans == null) return false;
                fmtCanId = "0x{3:X}";
                // For SOME/IP the address slot holds the transport layer's Ip4Address in
                // hexadecimal, and the sender slot is left empty.
                frAddr = trans.Ip4Address;
                messageName = msg.Name;
                msgSender = "";
            }
            else
            {
                return false;
            }
            msgSource = connName;
            if (messageName.Length == 0)
            {
                return false;
            }
            // The inner Format only rebuilds the template with the address item swapped in.
            // Example: a FlexRay frame with BaseCycle 2 and CycleRepetition 4 gives
            // "{0}/{1}/{2}/{3}_2_4/{4}/{5}", and the outer Format then fills in the values, so
            // frame ID 5 becomes "5_2_4".
            var srcString = string.Format(string.Format("{0}/{1}/{2}/{3}/{4}/{5}", "{0}", "{1}", "{2}", fmtCanId, "{4}", "{5}"), sn, msgSender, messageName, frAddr, msgSource, a2lFileName);
            sigInput.AppendChild(xml.CreateElement("reference")).InnerText = srcString;
            return true;
        }


        private static string ConvertUintToIpv4String(uint val)
        {
            //little endian representation in mal
            byte[] ipAdr = new byte[4];
            ipAdr[0] = Convert.ToByte(val & 0xff);
            ipAdr[1] = Convert.ToByte((val >> 8) & 0xff);
            ipAdr[2] = Convert.ToByte((val >> 16) & 0xff);
            ipAdr[3] = Convert.ToByte((val >> 24) & 0xff);
            //print out as stam ipv4 representation
            return $"{ipAdr[3]}.{ipAdr[2]}.{ipAdr[1]}.{ipAdr[0]}";
        }

        /// <summary>
        /// Builds "signal/ECU/protocol parameter/protocol/connector/A2L file". The protocol is
        /// taken from the ECU's first child node only, and an ECU with no children returns false.
        /// </summary>
        static private bool AddEcuSignal(XmlDocument xml, XmlNode sigInput, LoggerObject sig)
        {
            var sn = sig.MalNode.Name;
            var prop = "";
            string prot;
            IMalNode conn = sig.GetAncestorWithExtensionType(typeof(Connector));
            IMalEcu ecu = sig.MalNode.GetAncestorOfType(typeof(IMalEcu)) as IMalEcu;
            if (conn == null || ecu == null) return false;
            string ecuname = ecu.Name;
            var subItems = ecu.ChildMalNodeList;
            if (subItems.Count == 0) return false;
            var subItem = subItems.First();
            // For XCP, if none of the CAN, FlexRay or UDP interfaces match, the parameter stays
            // empty and the reference is still written. Example: CAN with CanIDMaster 0x7F0 gives
            // "0x7F0".
            if (subItem.Extension is EcuProtocolXcp)
            {
                prot = "XCP";
                var xcp = subItem.Extension.MalNode as IMalProtocolXcpCan;
                var xcpfr = subItem.Extension.MalNode as IMalProtocolXcpFlexRay;
                var xcpeth = subItem.Extension.MalNode as IMalProtocolXcpUdp;
                if (xcp != null)
                {
                    prop = $"0x{xcp.CanIDMaster:X}";
                }
                else if (xcpfr != null)
                {
                    var cmb = xcpfr.InitialCommandBuffer;
                    // The FlexRay parameter joins the initial command buffer's slot ID, offset and
                    // cycle repetition with underscores.
                    prop = $"{cmb.LpduSlotId}_{cmb.LpduOffset}_{cmb.LpduCycleRepetition}";
                }
                else if (xcpeth != null)
                {
                    // The UDP parameter is the destination address in dotted form followed by "_"
                    // and the destination port.
                    prop = ConvertUintToIpv4String(xcpeth.DestinationIpAddress) + "_" + xcpeth.DestPort;
                }
            }
            else if (subItem.Extension is EcuProtocolCcp)
            {
                var ccp = subItem.Extension.MalNode as IMalProtcolCcp;
                if (ccp == null) return false;
                prop = $"0x{ccp.CRO:X}";
                prot = "CCP";
            }
            else if (subItem.Extension is EcuProtocolUds)
            {
                var uds = subItem.Extension.MalNode as IMalProtocolUds;
                if (uds == null) return false;
                prop = $"0x{uds.EcuAddr:X}";
                prot = "UDS";
            }
            else
            {
                return false;
            }
            var src = conn.Name;
            var dtlog = ecu.A2LFile;
            var srcString = $"{sn}/{ecuname}/{prop}/{prot}/{src}/{dtlog}";
            sigInput.AppendChild(xml.CreateElement("reference")).InnerText = srcString;
            return true;
        }
        #endregion
    }
}
