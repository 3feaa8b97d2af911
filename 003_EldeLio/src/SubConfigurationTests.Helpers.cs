/*
 * Test helpers that move configuration nodes from the main configuration list into a
 * sub-configuration list, mark them with a "subconfig" parameter, and then check the logger's
 * export output against expected text. A test first builds the two lists, clears old markers and
 * marks the system node, then moves the chosen nodes with AddNodeToIncludeList.
 * CheckConfigurationExport then runs sub and main exports through TestWriter instances and
 * compares each result with the strings from GetExpectedExport. The Logger's ReferenceViaAlias
 * flag is shared between these exports, so the order in which it is set matters.
 * NodeExportSections reads the NodeIdentificationAttribute on each NodesInInclude value and groups
 * the values by main configuration section.
 */
using CALVETIX.IPEmotion.Analog;
using CALVETIX.IPEmotion.Analog.Cfg;
using CALVETIX.IPEmotion.CANMonitor;
using CALVETIX.IPEmotion.CCP;
using CALVETIX.IPEmotion.DigitalIn;
using CALVETIX.IPEmotion.DigitalIn.Option16Bit18Bit;
using CALVETIX.IPEmotion.DigitalOut;
using CALVETIX.IPEmotion.DigitalOut.Option16Bit18Bit;
using CALVETIX.IPEmotion.Display;
using CALVETIX.IPEmotion.EasyCAN;
using CALVETIX.IPEmotion.EasyCAN.Cfg;
using CALVETIX.IPEmotion.EasyFlexRay;
using CALVETIX.IPEmotion.EasyFlexRay.Cfg;
using CALVETIX.IPEmotion.EasyLIN;
using CALVETIX.IPEmotion.EasyLIN.Cfg;
using CALVETIX.IPEmotion.Entity;
using CALVETIX.IPEmotion.ETHCam;
using CALVETIX.IPEmotion.ETHCam.Cfg;
using CALVETIX.IPEmotion.Gps;
using CALVETIX.IPEmotion.InternalSystemSensors;
using CALVETIX.IPEmotion.KWP;
using CALVETIX.IPEmotion.LINMonitor;
using CALVETIX.IPEmotion.SOMEIP;
using CALVETIX.IPEmotion.SOMEIP.Cfg;
using CALVETIX.IPEmotion.Trigger;
using CALVETIX.IPEmotion.UPS;
using CALVETIX.IPEmotion.USBCam;
using CALVETIX.IPEmotion.VideoCam;
using CALVETIX.IPEmotion.VideoCam.Cfg;
using CALVETIX.IPEmotion.VideoTransceiver;
using CALVETIX.IPEmotion.VideoTransceiver.Cfg;
using CALVETIX.IPEmotion.VideoTransceiver.Cfg.Cci;
using CALVETIX.IPEmotion.Voice;
using CALVETIX.IPEmotion.Voice.Measurement;
using CALVETIX.IPEmotion.Voice.Playback;
using Acquisition.DataInfo.Channels;
using Cfg = CALVETIX.IPEmotion.Analog.Cfg;
using EldeLio.Configuration;
using DLT = CALVETIX.IPEmotion.Entity.DLT;
using CALVETIX.IPEmotion.Acquisition.DeviceData.Configuration.Cfg;
using CALVETIX.IPEmotion.Acquisition.MalApi.Setup.DefaultDataset;
using CALVETIX.IPEmotion.Acquisition.MalTestApi;
using CALVETIX.IPEmotion.Acquisition.MalTestApi.Test;
using NUnit.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi.Data.Fibex;
using CALVETIX.IPEmotion.Script.Measurement.Cfg;
using CALVETIX.IPEmotion.Script.Measurement;
using CALVETIX.IPEmotion.FlexRay.Cfg;
using CALVETIX;
using static EldeLio.Configuration.Tests.ConfigurationTestNamespace;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio.Configuration.Tests
{
    public partial class SubConfigurationTests
    {
        /// <summary>
        /// To remove any sub config include from a list of configuration nodes
        /// </summary>
        /// <param name="configNodes">Nodes to remove sub config includes from</param>
        private static void RemoveNodeIncludeConfigParameter(List<IMalNode> configNodes)
        {
            // Every node in the list loses its marker, so no node left in the main list still
            // claims to belong to a sub config. The parameter is removed on the node reached
            // through Extension.MalNode, which is the same node the marker helpers write to.
            foreach (IMalNode malNode in configNodes)
            {
                malNode.Extension.MalNode.RemoveParameterValue("subconfig");
            }
        }

        /// <summary>
        /// Add a marker to the system node to declare that certain nodes are included in sub configs
        /// </summary>
        /// <param name="systemNode">Node to add marker to</param>
        private static void AddIncludeTestMarker(IMalNode systemNode)
        {
            // Writes the same "subconfig" value that node markers use, but directly on the given
            // node rather than through Extension.MalNode. Callers pass either the system node's
            // MalNode or a node's MalSystem.
            systemNode.WriteParameterValue("subconfig", "test.ccmi");
        }

        /// <summary>
        /// Add a sub config include marker to the configuration node
        /// </summary>
        /// <param name="node">Node to declare as being in a sub config include</param>
        private static void AddNodeIncludeConfigParameter(IMalTestNode node)
        {
            // Goes through Extension.MalNode, so the node must have an Extension.
            // AddNodeToIncludeList checks for that before calling this.
            node.Extension.MalNode.WriteParameterValue("subconfig", "test.ccmi");
        }

        /// <summary>
        /// Add a MAL node to the sub config node and remove from the main config
        /// </summary>
        /// <param name="subConfigNodes">Sub config nodes</param>
        /// <param name="mainConfigNodes">Main config nodes</param>
        /// <param name="nodeToAdd">Node to move to sub config</param>
        /// <param name="useSubNodes">Also move child nodes of this node (true) - or just this node only (false)</param>
        private static void AddNodeToIncludeList(List<IMalNode> subConfigNodes, List<IMalNode> mainConfigNodes, IMalTestNode nodeToAdd,
                                              bool useSubNodes = true)
        {
            // A node without an Extension has no MalNode to move, so it is skipped without error
            // and its children are not visited either.
            if (nodeToAdd.Extension == null)
            {
                return;
            }

            // Guards against moving a node twice. For example, an entry that lists both Dataset1
            // and Dataset1_ASCII_1 moves Dataset1_ASCII_1 during the recursion into Dataset1's
            // children, and the later direct request for it stops here. Without this guard, the
            // node would be added to subConfigNodes a second time.
            if (subConfigNodes.Contains(nodeToAdd.Extension.MalNode))
            {
                return;
            }

            // Clears markers on every node still in the main list before this node is marked.
            // Nodes already moved to subConfigNodes are no longer in mainConfigNodes, so their
            // markers survive repeated calls.
            RemoveNodeIncludeConfigParameter(mainConfigNodes);
            // The marker goes on the MalSystem that owns this node, so the system is flagged as
            // having included nodes even when the caller has not marked it.
            AddIncludeTestMarker(nodeToAdd.Extension.MalNode.MalSystem);
            AddNodeIncludeConfigParameter(nodeToAdd);

            // The node moves from the main list to the sub list. List.Remove returns false and
            // changes nothing when the node is not in the main list, which is the case for child
            // nodes the main list does not hold.
            subConfigNodes.Add(nodeToAdd.Extension.MalNode);
            mainConfigNodes.Remove(nodeToAdd.Extension.MalNode);

            // With useSubNodes true, the whole subtree is moved depth-first and the same flag is
            // passed down. With false, only this node moves and its children stay where they are.
            if (useSubNodes)
            {
                foreach (IMalTestNode subNode in nodeToAdd.ChildTestMalNodeList)
                {
                    AddNodeToIncludeList(subConfigNodes, mainConfigNodes, subNode, useSubNodes);
                }
            }
        }

        /// <summary>
        /// Check the output of the test writer used to write a configuration
        /// </summary>
        /// <param name="subConfigNodes">Sub configuration nodes</param>
        /// <param name="mainConfigNodes">Main configuration nodes</param>
        /// <param name="includeContent">The included nodes in which to expect</param>
        private static void CheckConfigurationExport(List<IMalNode> subConfigNodes, List<IMalNode> mainConfigNodes, List<NodesInInclude> includeContent)
        {
            // At least one main node is required, because the Logger is reached through the first
            // node's MalSystem.Extension. The "as" cast yields null if that extension is not a
            // Logger, and the next assertion then fails.
            Assert.Greater(mainConfigNodes.Count, 0);
            Logger subConfigLogger = mainConfigNodes[0].MalSystem.Extension as Logger;
            Assert.IsNotNull(subConfigLogger);

            // GetExpectedExport is called twice. The true call gives the expected texts for a real
            // split into main and sub files. The later false call gives the sub export text
            // expected when ReferenceViaAlias is off.
            string expectedMainConfigString, expectedSubConfigString;
            
            // Check the sub config export
            GetExpectedExport(true, includeContent, out expectedMainConfigString, out expectedSubConfigString);

            // Each export gets a fresh TestWriter so its output holds only that export's text.
            TestWriter subConfigWriter = new TestWriter();
            DatalogConfigurationWriter subConfigExporter = new DatalogConfigurationWriter(subConfigWriter);

            // referencing using aliases only makes sense in a sub config export
            subConfigLogger.ReferenceViaAlias = true;

            // The sub export writes only the moved nodes. With an empty subConfigNodes list, as in
            // the no-sub-config test, it still runs and the result must equal the expected
            // empty-include text.
            Logger.DoSubConfigExport(subConfigExporter, subConfigNodes, String.Empty);
            string outputString = subConfigWriter.GetOutput();

            // The comparison is exact, so any change in formatting or node order in the exporter
            // changes the expected strings.
            Assert.AreEqual(expectedSubConfigString, outputString);

            // now check against real export but referencing via name
            TestWriter mainConfigWriter = new TestWriter();
            DatalogConfigurationWriter mainConfigExporter = new DatalogConfigurationWriter(mainConfigWriter);

            // ReferenceViaAlias lives on the shared Logger, so it must be switched off before the
            // main export. Otherwise the value from the sub export would carry into it.
            subConfigLogger.ReferenceViaAlias = false;
            // DoMainConfigExport gets the nodes that remained in the main list after the moves.
            Logger.DoMainConfigExport(mainConfigExporter, mainConfigNodes);
            outputString = mainConfigWriter.GetOutput();
            Assert.AreEqual(expectedMainConfigString, outputString);

            // The out variables are overwritten here. From this point only expectedSubConfigString
            // is compared.
            GetExpectedExport(false, includeContent, out expectedMainConfigString, out expectedSubConfigString);
            
            // Check the export if all config was written to main config file
            TestWriter exportAllWriter = new TestWriter();

            // The same sub nodes are exported again with a new writer, while ReferenceViaAlias is
            // still false from the main export step. This run therefore differs from the first sub
            // export only in the flag and in the expected text.
            Logger.DoSubConfigExport(new DatalogConfigurationWriter(exportAllWriter), subConfigNodes, String.Empty);
            outputString = exportAllWriter.GetOutput();

            Assert.AreEqual(expectedSubConfigString, outputString);
        }

        /// <summary>
        /// Check config export of included target nodes 
        /// </summary>
        /// <param name="includeNodes">Target included nodes</param>
        /// <param name="subExclude">If true - this instructs the test to move child nodes for the included node specified</param>
        private void CheckConfigurationExport_SpecifiedNodesInSubConfig_DataWrittenAsExpected(NodesInInclude[] includeNodes, bool subExclude = false)
        {
            // Builds the lists the same way as the single-node test. The moves for all requested
            // nodes go into one pair of lists before a single export check.
            List<IMalNode> subConfigNodes = new List<IMalNode>();
            // The cast assumes the system node's extension is a Logger. The main list comes from
            // GetNodesForMainConfig.
            List<IMalNode> mainConfigNodes = ((Logger)_systemNode.Extension).GetNodesForMainConfig();

            // Old markers are cleared and the system node is marked once before any node is moved.
            RemoveNodeIncludeConfigParameter(mainConfigNodes);
            AddIncludeTestMarker(_systemNode.Extension.MalNode);

            // The SubExcludeNodes values are matched to NodesInInclude values by name only, using
            // ToString on both. When an include value has the same name as a SubExcludeNodes
            // member and subExclude is true, that node is moved without its children. The inner
            // loop does not stop at the first match, but extra matches only set the same false
            // again.
            Array subExcludeNodes = Enum.GetValues(typeof(SubExcludeNodes));
            foreach (NodesInInclude includeNode in includeNodes)
            {
                // IdentifyMalTestNodeForInclude maps the enum value to a node in the test system
                // tree.
                IMalTestNode node = IdentifyMalTestNodeForInclude(_systemNode, includeNode);

                bool useSubNodes = true;
                if (subExclude)
                {
                    foreach (object subExcludeNode in subExcludeNodes)
                    {
                        if (includeNode.ToString() == subExcludeNode.ToString())
                        {
                            useSubNodes = false;
                        }
                    }
                }
                AddNodeIncludeConfigParameter(node);
                // Nodes are moved in array order. If an earlier value already pulled this node in
                // as a descendant, the duplicate check in AddNodeToIncludeList leaves it as it is.
                AddNodeToIncludeList(subConfigNodes, mainConfigNodes, node, useSubNodes);
            }

            // The requested values, not the nodes actually moved, are passed on to build the
            // expected export text.
            CheckConfigurationExport(subConfigNodes, mainConfigNodes, includeNodes.ToList());
        }

        /// <summary>
        /// Baseline case: nothing is moved, so the sub export covers an empty list and the main
        /// export covers every node.
        /// </summary>
        [Test]
       public void CheckConfigurationExport_NoSubConfigs_DataWrittenAsExpected()
       {
            List<IMalNode> subConfigNodes = new List<IMalNode>();
            List<IMalNode> mainConfigNodes = ((Logger)_systemNode.Extension).GetNodesForMainConfig();
            List<NodesInInclude> includeNodes = new List<NodesInInclude>();

            // Make sure the parameter marker is thrown away after executing the method to retrieve a copy of the DatalogNode
            // list being written to config
            RemoveNodeIncludeConfigParameter(mainConfigNodes);
            AddIncludeTestMarker(_systemNode.Extension.MalNode);
            CheckConfigurationExport(subConfigNodes, mainConfigNodes, includeNodes);
        }

        /// <summary>
        /// Runs once for each NodesInInclude value supplied to the theory. It does not clear
        /// markers itself, because AddNodeToIncludeList clears them on the main list before marking
        /// the node.
        /// </summary>
        [Theory]
        public void CheckConfigurationExport_SingleNodeInSubConfig_DataWrittenAsExpected(NodesInInclude includeNode)
        {
            List<IMalNode> subConfigNodes = new List<IMalNode>();
            List<IMalNode> mainConfigNodes = ((Logger)_systemNode.Extension).GetNodesForMainConfig();
            List<NodesInInclude> includeNodes = new List<NodesInInclude>();

            IMalTestNode node = IdentifyMalTestNodeForInclude(_systemNode, includeNode);

            AddIncludeTestMarker(_systemNode.Extension.MalNode);
            // useSubNodes keeps its default of true, so the whole subtree of the chosen node goes
            // to the sub config.
            AddNodeToIncludeList(subConfigNodes, mainConfigNodes, node);
            includeNodes.Add(includeNode);

            CheckConfigurationExport(subConfigNodes, mainConfigNodes, includeNodes);
        }

        /// <summary>
        /// Each MultiIncludeNodes entry becomes one test case, and every node in that entry is
        /// moved together with its children.
        /// </summary>
        [Test]
        public void CheckConfigurationExport_MultipleNodesInSubConfig_DataWrittenAsExpected([ValueSource(nameof(MultiIncludeNodes))] MultipleNodesInInclude multiNodes)
        {
            CheckConfigurationExport_SpecifiedNodesInSubConfig_DataWrittenAsExpected(multiNodes.IncludeContent);
        }

        [Test]
       public void CheckConfigurationExport_AllNodesInSubConfig_DataWrittenAsExpected()
       {
            // Every NodesInInclude value is requested. subExclude is true, so values whose names
            // also appear in SubExcludeNodes are moved without their children.
            NodesInInclude[] includeNodes = (NodesInInclude[])Enum.GetValues(typeof(NodesInInclude));
            CheckConfigurationExport_SpecifiedNodesInSubConfig_DataWrittenAsExpected(includeNodes, true);
        }

        /// <summary>
        /// Each entry is one combination of nodes placed in a single sub config. Some entries mix a
        /// parent with its descendants, such as Dataset1 with Dataset1_ASCII_1, or Ringbuffer1 with
        /// Ringbuffer1_AVI_2. These exercise the duplicate guard during recursive moves. Values
        /// also repeat across entries, which is harmless because each case builds fresh lists.
        /// </summary>
        public static MultipleNodesInInclude[] MultiIncludeNodes =
        {
            new MultipleNodesInInclude(new[]{NodesInInclude.CAN_01, NodesInInclude.LIN_01, NodesInInclude.FlexRay_01, NodesInInclude.ETH_Front}),
            new MultipleNodesInInclude(new[]{NodesInInclude.Can01_DBC, NodesInInclude.Can03_A2L_CCP, NodesInInclude.GPS, NodesInInclude.PPP,
                NodesInInclude.Trigger_Level1, NodesInInclude.DataTransfer, NodesInInclude.ETH05_DLT2, NodesInInclude.Include1, NodesInInclude.Include2,
                NodesInInclude.InternalRunstate_Signal1, NodesInInclude.InternalTime_Signal2, NodesInInclude.Dataset1}),
            new MultipleNodesInInclude(new[]{NodesInInclude.Can06_FIBEX, NodesInInclude.PPP_WakeOn,
                NodesInInclude.Script2, NodesInInclude.Includes, NodesInInclude.Monitoring_Booleans, NodesInInclude.Dataset1_ATFX_1_Timelog_SignalGroup_Signal1,
                NodesInInclude.InternalSysInfo, NodesInInclude.InternalTime_Signal1, NodesInInclude.ETHfront_DLT1, NodesInInclude.Dataset1_DLT_1, NodesInInclude.DigitalIn_Signal1}),
            new MultipleNodesInInclude(new[]{NodesInInclude.UPS_Status, NodesInInclude.Can05_A2L_KWP, NodesInInclude.PPP_Status,
                NodesInInclude.Monitoring_Ranges, NodesInInclude.Include1, NodesInInclude.Trigger_Cyclic2, NodesInInclude.DisplaySignals,
                NodesInInclude.GPS_Signal1, NodesInInclude.Dataset1_DLT_1}),
            new MultipleNodesInInclude(new[]{NodesInInclude.Dataset1_ATFX_1_Timelog_SignalGroup_Signal2,
                NodesInInclude.Dataset1_ATFX_1_Timelog_TriggerGroup_Trigger2, NodesInInclude.Dataset1_MDF41_1_Timelog1_SignalGroup1_Signal1,
                NodesInInclude.Dataset1_MDF41_1_Timelog1_SignalGroup2, NodesInInclude.Dataset1_MDF41_2_Timelog1_VideoStream1,
                NodesInInclude.Dataset1_ATFX_2_Timelog_SignalGroup_Signal1, NodesInInclude.Dataset1_ATFX_2_Timelog_SignalGroup_Signal2,
                NodesInInclude.Dataset1_ASCII_1_Lin1, NodesInInclude.Dataset1_ASCII_2_TriggerTrace, NodesInInclude.ETHfront_DLT1, NodesInInclude.ETH05_DLT2}),
            new MultipleNodesInInclude(new[]{NodesInInclude.Dataset1_MDF41_1, NodesInInclude.Dataset1_MDF41_2}),
            new MultipleNodesInInclude(new[]{NodesInInclude.Can08_BusStatistic, NodesInInclude.Lin02_BusStatistic, NodesInInclude.FlexRay04_BusStatistic,
                NodesInInclude.GPS_Signal2, NodesInInclude.PPP, NodesInInclude.InternalRunstate, NodesInInclude.InternalSysInfo,
                NodesInInclude.InternalTime, NodesInInclude.ETHfront_DLT1, NodesInInclude.ETH05_DLT2, NodesInInclude.Dataset1_DLT_1, NodesInInclude.Ringbuffer1}),
            new MultipleNodesInInclude(new[]{NodesInInclude.ETH06_Camera_Linksys, NodesInInclude.ETH08_Camera_Custom, NodesInInclude.USB_Camera_USBVideo,
                NodesInInclude.VideoInterface1_Camera1, NodesInInclude.VideoInterface1_Camera5, NodesInInclude.VideoInterface2_Camera4}),
            new MultipleNodesInInclude(new[]{NodesInInclude.Dataset1_ATFX_1, NodesInInclude.Dataset1_MDF41_1_Timelog1_SignalGroup1, NodesInInclude.Dataset1_MDF41_1_Timelog1_VideoStream2,
                NodesInInclude.Dataset1_ASCII_1_Can3, NodesInInclude.Dataset1_ASCII_2, NodesInInclude.Dataset1_GPX_1, NodesInInclude.Dataset1_CtcAsc_1,
                NodesInInclude.Formulas_Formula3_Calctables, NodesInInclude.Formulas_Formula4_Calctables}),
            new MultipleNodesInInclude(new[]{NodesInInclude.Can09_AudioCasm, NodesInInclude.Can06_FIBEX, NodesInInclude.ETH07_Camera_AxisF44,
                NodesInInclude.Formulas, NodesInInclude.Trigger_Standard1, NodesInInclude.Dataset1_MDF41_1_Timelog1_SignalGroup2, NodesInInclude.Dataset1_ASCII_1_FlexRay2,
                NodesInInclude.Dataset1_ASCII_2_Lin2, NodesInInclude.Ringbuffer1_PCAP_2_OpenAbk, NodesInInclude.Ringbuffer1_ASCIIc_1_TriggerTrace}),
            new MultipleNodesInInclude(new[]{NodesInInclude.Dataset1_MDF41_1_Timelog1_SignalGroup1, NodesInInclude.Dataset1_MDF41_1_Timelog2_VideoStream2,
                NodesInInclude.Dataset1_MDF41_2_Timelog1_TriggerGroup2, NodesInInclude.Dataset1_MDF41_2_Trace1_Can3, NodesInInclude.Dataset1_MDF41_2_Trace2_Lin1}),
            new MultipleNodesInInclude(new[]{NodesInInclude.Dataset1, NodesInInclude.Dataset1_ASCII_1, NodesInInclude.Dataset1_GPX_1, NodesInInclude.Ringbuffer1,
                NodesInInclude.Ringbuffer1_AVI_2, NodesInInclude.Formulas_Formula3_Calctables}),
            new MultipleNodesInInclude(new[]{NodesInInclude.Dataset1, NodesInInclude.Ringbuffer1, NodesInInclude.Formulas})
        };

        /// <summary>
        /// Wraps one array of include values so it can be passed as a single value-source argument.
        /// </summary>
        public class MultipleNodesInInclude
        {
            public NodesInInclude[] IncludeContent { get; set; }

            public MultipleNodesInInclude(NodesInInclude[] includeContent)
            {
                IncludeContent = includeContent;
            }

            /// <summary>
            /// Joins the value names with ", ", so that a case can be told apart when its argument
            /// is shown. For example, {CAN_01, LIN_01} gives "CAN_01, LIN_01": the first name is
            /// assigned and the next is appended with the separator. An empty array gives an empty
            /// string.
            /// </summary>
            public override String ToString()
            {
                string toString = string.Empty;
                foreach (var element in IncludeContent)
                {
                    string currentElement = element.ToString();
                    if (string.IsNullOrEmpty(toString))
                    {
                        toString = currentElement;
                        continue;
                    }

                    toString += $", {currentElement}";
                } 
                return toString;
            }
        }

        /// <summary>
        /// Sections of the main configuration export that a node can contribute to. Each member
        /// needs a case in the NodeExportSections switch, or its static constructor throws.
        /// </summary>
        private enum ExportSection
        {
            Settings,
            SettingsAudio,
            SignalEngine,
            SignalEngineXcp,
            SignalEngineSomeIp,
            SignalEngineDlt,
            SystemIncludes,
            Calcdefines,
            Signal,
            Event,
            Trigger,
            Script,
            Dataset1,
            Ringbuffer1
        }

        /// <summary>
        /// Attached to NodesInInclude values and read through GetAttributeOfType. All constructors
        /// chain into the three-argument one, which sets Name, ParentName and ExportSections.
        /// </summary>
        private class NodeIdentificationAttribute : Attribute
        {
            /// <summary>
            /// The name of the node property to check to match the expected value
            /// </summary>
            public string Name { get; private set; }
            /// <summary>
            /// The name of the parent node - empty string for main configuration settings nodes
            /// </summary>
            public string ParentName { get; private set; }
            /// <summary>
            /// Node identification by name
            /// </summary>
            /// <param name="name">Name of node to identify</param>
            /// <param name="parentName">Parent name of node to identify</param>
            /// <param name="exportSections">The sub export configuration sections of the main configuration node</param>
            public NodeIdentificationAttribute(string name, string parentName, params ExportSection[] exportSections)
            {
                // ExportSections starts as an empty list, so readers never see null, even when
                // null is passed for the section array.
                Name = name;
                ParentName = parentName;
                ExportSections = new List<ExportSection>();

                // The two-string constructor passes null explicitly for the params array, which
                // lands here. Its second string is stored as ParentName, and its sections stay
                // empty.
                if (exportSections != null)
                {
                    ExportSections = exportSections.ToList();
                }
            }
            /// <summary>
            /// Node identification by name
            /// </summary>
            /// <param name="name">Name of node to identify</param>
            /// <param name="parameterName">Parameter name of node to identify</param>
            public NodeIdentificationAttribute(string name, string parameterName) : this(name, parameterName, null) { }
            /// <summary>
            /// ctor
            /// </summary>
            /// <param name="name">Name of node to identify</param>
            /// <param name="exportSections">The sub export configuration sections of the main configuration node</param>
            public NodeIdentificationAttribute(string name, params ExportSection[] exportSections) : this(name, string.Empty, exportSections) { }
            /// <summary>
            /// ctor
            /// </summary>
            /// <param name="name">Name of node to identify</param>
            public NodeIdentificationAttribute(string name) : this(name, string.Empty) { }
            /// <summary>
            /// Main configuration export sections
            /// </summary>
            public List<ExportSection> ExportSections { get; private set; }
        }

        /// <summary>
        /// Static lookup tables built once by the static constructor on first access. Each property
        /// lists the NodesInInclude values whose attribute names that section, and only the
        /// constructor can assign them.
        /// </summary>
        private static class NodeExportSections
        {
            public static NodesInInclude[] Settings { get; private set; }
            public static NodesInInclude[] SettingsAudio { get; private set; }
            public static NodesInInclude[] SignalEngines { get; private set; }
            public static NodesInInclude[] SignalEnginesXcp { get; private set; }
            public static NodesInInclude[] SignalEnginesSomeIp { get; private set; }
            public static NodesInInclude[] SignalEnginesDlt { get; private set; }
            public static NodesInInclude[] SystemIncludes { get; private set; }
            public static NodesInInclude[] Calcdefines { get; private set; }
            public static NodesInInclude[] Signals { get; private set; }
            public static NodesInInclude[] Events { get; private set; }
            public static NodesInInclude[] Triggers { get; private set; }
            public static NodesInInclude[] Scripts { get; private set; }
            public static NodesInInclude[] Dataset1 { get; private set; }
            public static NodesInInclude[] Ringbuffer1 { get; private set; }

            static NodeExportSections()
            {
                HashSet<NodesInInclude> settingsNodes = new HashSet<NodesInInclude>();
                HashSet<NodesInInclude> settingsAudioNodes = new HashSet<NodesInInclude>();
                HashSet<NodesInInclude> signalEngineNodes = new HashSet<NodesInInclude>();
                HashSet<NodesInInclude> signalEngineXcpNodes = new HashSet<NodesInInclude>();
                HashSet<NodesInInclude> signalEngineSomeIpNodes = new HashSet<NodesInInclude>();
                HashSet<NodesInInclude> signalEngineDltNodes = new HashSet<NodesInInclude>();
                HashSet<NodesInInclude> systemIncludeNodes = new HashSet<NodesInInclude>();
                HashSet<NodesInInclude> calcdefineNodes = new HashSet<NodesInInclude>();
                HashSet<NodesInInclude> signalNodes = new HashSet<NodesInInclude>();
                HashSet<NodesInInclude> eventNodes = new HashSet<NodesInInclude>();
                HashSet<NodesInInclude> triggerNodes = new HashSet<NodesInInclude>();
                HashSet<NodesInInclude> scriptNodes = new HashSet<NodesInInclude>();
                HashSet<NodesInInclude> dataset1Nodes = new HashSet<NodesInInclude>();
                HashSet<NodesInInclude> ringbuffer1Nodes = new HashSet<NodesInInclude>();

                // Every enum value is visited. Values with no NodeIdentificationAttribute are
                // skipped by the null check.
                foreach (NodesInInclude nodesInInclude in (NodesInInclude[])Enum.GetValues(typeof(NodesInInclude)))
                {
                    NodeIdentificationAttribute attr = nodesInInclude.GetAttributeOfType<NodeIdentificationAttribute>();
                    if (attr != null &&
                        attr.ExportSections != null)
                    {
                        foreach (ExportSection exportSection in attr.ExportSections)
                        {
                            // The goto case jumps make some sections imply others. SettingsAudio
                            // and SignalEngine also add the value to Settings. SignalEngineXcp,
                            // SignalEngineSomeIp and SignalEngineDlt add it to SignalEngine and
                            // then Settings. For example, a value tagged only SignalEngineDlt ends
                            // up in SignalEnginesDlt, SignalEngines and Settings. Because the sets
                            // are HashSets, a value tagged with both SignalEngine and
                            // SignalEngineXcp still appears once in each.
                            switch (exportSection)
                            {
                                case ExportSection.Settings:
                                    settingsNodes.Add(nodesInInclude);
                                    break;
                                case ExportSection.SettingsAudio:
                                    settingsAudioNodes.Add(nodesInInclude);
                                    goto case ExportSection.Settings;
                                case ExportSection.SignalEngine:
                                    signalEngineNodes.Add(nodesInInclude);
                                    goto case ExportSection.Settings;
                                case ExportSection.SignalEngineXcp:
                                    signalEngineXcpNodes.Add(nodesInInclude);
                                    goto case ExportSection.SignalEngine;
                                case ExportSection.SignalEngineSomeIp:
                                    signalEngineSomeIpNodes.Add(nodesInInclude);
                                    goto case ExportSection.SignalEngine;
                                case ExportSection.SignalEngineDlt:
                                    signalEngineDltNodes.Add(nodesInInclude);
                                    goto case ExportSection.SignalEngine;
                                case ExportSection.SystemIncludes:
                                    systemIncludeNodes.Add(nodesInInclude);
                                    break;
                                case ExportSection.Calcdefines:
                                    calcdefineNodes.Add(nodesInInclude);
                                    break;
                                case ExportSection.Signal:
                                    signalNodes.Add(nodesInInclude);
                                    break;
                                case ExportSection.Event:
                                    eventNodes.Add(nodesInInclude);
                                    break;
                                case ExportSection.Trigger:
                                    triggerNodes.Add(nodesInInclude);
                                    break;
                                case ExportSection.Script:
                                    scriptNodes.Add(nodesInInclude);
                                    break;
                                case ExportSection.Dataset1:
                                    dataset1Nodes.Add(nodesInInclude);
                                    break;
                                case ExportSection.Ringbuffer1:
                                    ringbuffer1Nodes.Add(nodesInInclude);
                                    break;
                                // Reached for an ExportSection value that has no case here.
                                // Because this throws inside a static constructor, the first
                                // access to NodeExportSections fails with a
                                // TypeInitializationException that wraps this exception.
                                default:
                                    throw new Exception($"Need to update {nameof(NodeExportSections)}");
                            }
                        }
                    }
                }

                // The sets become arrays once here. After this, the contents of the sections only
                // change if the enum attributes change.
                Settings = settingsNodes.ToArray();
                SettingsAudio = settingsAudioNodes.ToArray();
                SignalEngines = signalEngineNodes.ToArray();
                SignalEnginesXcp = signalEngineXcpNodes.ToArray();
                SignalEnginesSomeIp = signalEngineSomeIpNodes.ToArray();
                SignalEnginesDlt = signalEngineDltNodes.ToArray();
                SystemIncludes = systemIncludeNodes.ToArray();
                Calcdefines = calcdefineNodes.ToArray();
                Signals = signalNodes.ToArray();
                Events = eventNodes.ToArray();
                Triggers = triggerNodes.ToArray();
                Scripts = scriptNodes.ToArray();
                Dataset1 = dataset1Nodes.ToArray();
                Ringbuffer1 = ringbuffer1Nodes.ToArray();
            }
        }
    }
}
