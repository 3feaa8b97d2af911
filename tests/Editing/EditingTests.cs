/*
 * Drives the example host's command line against the sample project and checks the resulting tree,
 * the console text and the exported files. Each test loads a configuration through Program.Load
 * and passes a flat list of verbs and their arguments to Run. It then looks nodes up by slash path
 * with Node, or reads back the exported and saved files. Run captures what the host prints, so
 * refusals and check reports can be asserted as text. Several tests call Run more than once on one
 * configuration, so edits from the first call are still there for the second.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Host;
using EldeLio.Example;
using NUnit.Framework;

namespace EldeLio.Tests.Editing
{
    /// <summary>The user's edits through the example host on its sample project (example/sample/editing.xml).</summary>
    public class EditingTests : DirectoryTests
    {
        /// <summary>
        /// The caller's source path is filled in at the call site, so the sample is found relative
        /// to this source file and not to the working directory. From
        /// tests/Editing/EditingTests.cs, the two ".." steps lead to the folder holding tests, then
        /// into example/sample/fileName.
        /// </summary>
        private static string Sample(string fileName, [CallerFilePath] string thisFile = "")
        {
            return Path.Combine(Path.GetDirectoryName(thisFile), "..", "..", "example", "sample", fileName);
        }

        /// <summary>
        /// Walks the path one name at a time below the given node, taking the first child whose
        /// Name matches exactly. A missing step yields null, and the ?. keeps every later step
        /// null, so tests can assert absence. "Logger/Triggers/Stop" takes three lookups starting
        /// from the configuration's children, so paths never name the configuration itself.
        /// </summary>
        private static IMalNode Node(IMalNode configuration, string path)
        {
            return path.Split('/').Aggregate(configuration, (node, name) => node?.ChildMalNodeList.FirstOrDefault(x => x.Name == name));
        }

        /// <summary>Runs the actions and returns what they print.</summary>
        private static string Run(MalConfiguration configuration, params string[] actions)
        {
            // Console.Out is swapped for a StringWriter and restored in finally, so a failing run
            // or assertion does not leave later tests printing into this writer.
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // A refused edit is reported in the output but the run still ends with 0, as the
                // delete, set and PIN tests show, so this assertion only catches runs that fail
                // outright.
                Assert.That(Program.Run(configuration, actions), Is.EqualTo(0));
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Test]
        public void AddCreatesTheNodesChildrenAndLinks()
        {
            var configuration = Program.Load(Sample("editing.xml"));

            // The second "add" names the trigger "Start" although the sample already has a trigger
            // of that name. The assertions show the new one becomes "Start_1" and gets a link in
            // the timelog's trigger group.
            Run(configuration, "add", "Logger", "InternalSignals", "Internal signals", "add", "Logger/Triggers", "TriggerStandard", "Start");

            // Adding the internal signals node brings its three children with it, in this order.
            Assert.That(Node(configuration, "Logger/Internal signals").ChildMalNodeList.Select(x => x.TypeName),
                Is.EqualTo(new[] { "InternalRunState", "InternalSysInfo", "InternalTime" }));
            Assert.That(Node(configuration, "Logger/Triggers/Start_1"), Is.Not.Null);
            Assert.That(Node(configuration, "Logger/Datasets/Data/MDF/Timelog/Trigger group/Start_1")?.TypeName, Is.EqualTo("TimelogTriggerGroupLink"));
        }

        /// <summary>
        /// A node of each family, added as the user adds it, gets the parameters the host gives it (node description):
        /// the export writes it, and the saved project opens again and exports the same.
        /// </summary>
        [Test]
        public void AddedNodesOfEachFamilyAreExportedAndOpenAgain()
        {
            // Three files: the first export, the saved project, and the export of that project
            // reopened.
            string cfg = PathTo("datalog.cfg"), saved = PathTo("project.xml"), again = PathTo("again.cfg");
            // The later paths show that the connector added as "CAN FD" ends up named "CAN FD 02"
            // and already has a child "InternalBusStatistic 1", which is where the bus load signal
            // is added.
            Run(Program.Load(Sample("editing.xml")), "add", "Logger", "ConnectorCanFd", "CAN FD",
                "add", "Logger/CAN FD 02/InternalBusStatistic 1", "BusStatisticSignalLoad", "Load", "add", "Logger", "ConnectorEthFront", "LAN",
                "add", "Logger/Triggers", "TriggerLevel", "Level", "add", "Logger/Triggers/Level", "TriggerLevelLevel", "Level 1",
                "add", "Logger", "Displays", "Displays", "add", "Logger/Displays", "Display openABK", "Cockpit",
                "add", "Logger/Datasets", "DatasetRingbuffer", "Ring", "add", "Logger/Datasets/Ring", "DatasetRingbuffer FileFormat MDF4.1", "MDF",
                "export", cfg, "save", saved);
            // A fresh load of the saved project is exported again and must match the first export
            // exactly.
            Run(Program.Load(saved), "export", again);

            string text = File.ReadAllText(cfg);
            // Each section carries its CRLF and indentation, so it pins both the values and the
            // layout the export gives them.
            foreach (string section in new[] { "alias='CAN FD 02'\r\n      canfd=1", "alias='LAN'\r\n      ip=0.0.0.0/0\r\n      dhcpc=0",
                "type=busstatistic\r\n    subtype=load", "<level>\r\n      num=1", "<abk>\r\n      name='Cockpit'",
                "name='Ring'", "endless=1\r\n    </settings>\r\n    <datafiles>\r\n      <mdf41>\r\n        name='MDF'" })
            {
                StringAssert.Contains(section, text);
            }
            Assert.That(File.ReadAllText(again), Is.EqualTo(text));
        }

        [Test]
        public void DeleteRefusesAProtectedNodeAndTakesTheLinksOfAnUnprotectedOne()
        {
            var configuration = Program.Load(Sample("editing.xml"));

            // The first delete targets a link in the timelog's trigger group and is refused, so
            // that link stays. The second deletes the trigger itself, which also removes its link
            // "Stop" from that group.
            Run(configuration, "delete", "Logger/Datasets/Data/MDF/Timelog/Trigger group/Start", "delete", "Logger/Triggers/Stop");

            Assert.That(Node(configuration, "Logger/Datasets/Data/MDF/Timelog/Trigger group/Start"), Is.Not.Null);
            Assert.That(Node(configuration, "Logger/Triggers/Stop"), Is.Null);
            Assert.That(Node(configuration, "Logger/Datasets/Data/MDF/Timelog/Trigger group/Stop"), Is.Null);
        }

        [Test]
        public void RenamedSignalAndTriggerAreRenamedInEveryReferenceOfTheExport()
        {
            var configuration = Program.Load(Sample("editing.xml"));
            string cfg = PathTo("datalog.cfg");
            // Both renames come before the export in the same run, so the export sees only the new
            // names.
            Run(configuration, "rename", "Logger/Formulas/Speed", "Velocity", "rename", "Logger/Triggers/Start", "Go", "export", cfg);

            string text = File.ReadAllText(cfg);
            StringAssert.Contains("term='Velocity' * 2\r\n", text);
            StringAssert.Contains("term='Velocity' > 10\r\n", text);
            // The node named "Speed" and the literal text keep the word; only the single-quoted
            // signal reference becomes 'Velocity'.
            StringAssert.Contains("name=\"Speed\"\r\n        text=\"Speed is \" + 'Velocity'.value\r\n", text);
            StringAssert.Contains("start='Go'\r\n", text);
            // No single-quoted old name is left anywhere in the export.
            StringAssert.DoesNotContain("'Speed'", text);
            StringAssert.DoesNotContain("'Start'", text);
        }

        /// <summary>The calctables exported are those of the formula as it stands: a renamed LIN formula's term names its calctable.</summary>
        [Test]
        public void RenamedFormulaExportsItsCalctableUnderItsNewName()
        {
            var configuration = Program.Load(Sample("editing.xml"));
            string cfg = PathTo("datalog.cfg");
            // The term is set to a LIN formula before the rename, so its calctable is named after
            // the new name: "Scaled" plus "_calctable_0". The term then refers to the calctable by
            // that name.
            Run(configuration, "set", "Logger/Formulas/Double speed", "term", "LIN(\"Speed\";0;0;100;50)",
                "rename", "Logger/Formulas/Double speed", "Scaled", "export", cfg);

            string text = File.ReadAllText(cfg);
            StringAssert.Contains("<calcdefines>\r\n  <calctable>\r\n    name='Scaled_calctable_0'\r\n", text);
            StringAssert.Contains("term=calctable(\"'Scaled_calctable_0'\",'Speed')\r\n", text);
        }

        [Test]
        public void RefusedSetLeavesTheValue()
        {
            var configuration = Program.Load(Sample("editing.xml"));
            // Taken before the edits. The same node object is read afterwards, so this also relies
            // on set changing the node in place.
            IMalNode file = Node(configuration, "Logger/Datasets/Data/MDF");

            // Two sets in one run: data file size 5000, then total size 2000. The refusal message
            // names datafilesize, and afterwards the node still holds datafilesize 100 and
            // multiplier 20.
            string output = Run(configuration, "set", "Logger/Datasets/Data/MDF", "datafilesize", "5000",
                "set", "Logger/Datasets/Data/MDF", "datafilemaxtotalsize", "2000");

            StringAssert.Contains("datafilesize refused: The data file size cannot be larger than the total storage size.", output);
            Assert.That(file.GetParameter("datafilesize"), Is.EqualTo(100.0));
            Assert.That(file.GetParameter("datafilesizemultiplier"), Is.EqualTo(20.0));
        }

        [Test]
        public void OldProjectIsPatchedOnLoad()
        {
            // The v15 sample goes through the same entry point. The assertions show its Triggers
            // node comes out active, with exactly one TriggerStandard child.
            var configuration = Program.Load(Sample("editing-v15.xml"));

            IMalNode triggers = Node(configuration, "Logger/Triggers");
            Assert.That(triggers.Active, Is.True);
            Assert.That(triggers.ChildMalNodeList.Select(x => x.TypeName), Is.EqualTo(new[] { "TriggerStandard" }));
        }

        [Test]
        public void CheckReportsWarningsAndErrorsAndNothingForACleanProject()
        {
            var configuration = Program.Load(Sample("editing.xml"));

            // The unedited sample gives no check output at all.
            Assert.That(Run(configuration, "check"), Is.Empty);

            // Clears the pause trigger, points start at "Spare", and renames the signal group to
            // the trigger group's name, matching the three reports below. Check runs last, so it
            // sees all three edits.
            string output = Run(configuration, "set", "Logger/Datasets/Data", "stop", "", "set", "Logger/Datasets/Data", "start", "Spare",
                "rename", "Logger/Datasets/Data/MDF/Timelog/Signal group", "Trigger group", "check");

            StringAssert.Contains("Logger/Datasets/Data: Warning: Pause trigger is empty.", output);
            StringAssert.Contains("Logger/Datasets/Data: Warning: Trigger \"Spare\" is inactive.", output);
            StringAssert.Contains("Logger/Datasets/Data/MDF/Timelog/Trigger group: Error: The name is already used. Names must be unique.", output);
        }

        [Test]
        public void NewSignalAliasIsReportedWithoutItsSourceAndCleanWithIt()
        {
            var configuration = Program.Load(Sample("editing.xml"));

            // The alias is added with no source channel, so check reports an empty source name.
            StringAssert.Contains("Logger/Aliases/Velocity: Error: Source channel \"\" is not active.",
                Run(configuration, "add", "Logger", "SignalAliasGroup", "Aliases", "add", "Logger/Aliases", "SignalAlias", "Velocity", "check"));
            // On the same configuration, setting the source to the formula Speed (a path below
            // Logger) removes the Velocity error.
            Assert.That(Run(configuration, "set", "Logger/Aliases/Velocity", "SourceChannel", "Formulas/Speed", "check"), Does.Not.Contain("Velocity: Error"));
        }

        [Test]
        public void DisplayWarningMessageExportsItsParameterChildren()
        {
            string cfg = PathTo("datalog.cfg");
            const string message = "Logger/Displays/Display/Messages/Overheat";
            // Builds the display, its messages node, the warning message and its parameter "Temp"
            // in one run. The message is then tied to the trigger "Start" before export.
            Run(Program.Load(Sample("editing.xml")), "add", "Logger", "Displays", "Displays", "add", "Logger/Displays", "Display LANTAVIO", "Display",
                "add", "Logger/Displays/Display", "DisplayMessages", "Messages", "add", "Logger/Displays/Display/Messages", "DisplayMessageWarning", "Overheat",
                "add", message, "DisplayMessageWarningParameter", "Temp", "set", message + "/Temp", "value", "95",
                "set", message, "NotificationTrigger", "Start", "export", cfg);

            // The parameter child is written inside the hid_limitwarning block after its priority
            // line, and that block closes the actions list.
            StringAssert.Contains("      <hid_limitwarning>\r\n        priority=1\r\n        <parameter>\r\n          name='Temp'\r\n          value='95'\r\n" +
                "        </parameter>\r\n      </hid_limitwarning>\r\n    </actions>\r\n", File.ReadAllText(cfg));
        }

        [Test]
        public void SwitchedOffFormulaIsNotExportedAndKeepsItsComment()
        {
            var configuration = Program.Load(Sample("editing.xml"));
            string cfg = PathTo("datalog.cfg");
            // Switching Active off keeps the formula out of the export, while Comment stays on the
            // node.
            Run(configuration, "set", "Logger/Formulas/Double speed", "Active", "false", "set", "Logger/Formulas/Double speed", "Comment", "spare", "export", cfg);

            Assert.That(Node(configuration, "Logger/Formulas/Double speed").Comment, Is.EqualTo("spare"));
            StringAssert.DoesNotContain("'Double speed'", File.ReadAllText(cfg));
        }

        [Test]
        public void ScriptTextIsCheckedWhenSet()
        {
            string output = Run(Program.Load(Sample("editing.xml")), "add", "Logger", "Scripts", "Scripts", "add", "Logger/Scripts", "Script", "Main",
                "set", "Logger/Scripts/Main", "ScriptText", "double x = ;");

            // Console output uses Environment.NewLine, unlike the "\r\n" of the exported files.
            // The set is echoed, and the syntax warning is the last line printed.
            StringAssert.EndsWith("ScriptText=double x = ;" + Environment.NewLine + "Warning Logger/Scripts/Main: The script contains syntax errors." + Environment.NewLine, output);
        }

        /// <summary>ConnectorPpp's ValidateParameterPin serves the parameter pin, as the node description states.</summary>
        [Test]
        public void PinOfThreeDigitsIsRefused()
        {
            // The refusal text is printed, yet Run's exit-code check still passes.
            StringAssert.Contains("set Logger/Modem pin refused: The PIN must have 4 to 8 digits.",
                Run(Program.Load(Sample("editing.xml")), "add", "Logger", "ConnectorPpp", "Modem", "set", "Logger/Modem", "pin", "123"));
        }

        [Test]
        public void RenamedMasterIsFollowedAndAnUnrecordedSignalIsReported()
        {
            var configuration = Program.Load(Sample("editing.xml"));

            // The trace's master is set to "Timelog" before the rename, so the later value "Log"
            // shows that the reference follows the renamed node. The added formula Spare is
            // recorded nowhere, and check warns about it.
            string output = Run(configuration, "add", "Logger/Datasets/Data/MDF", "BusTrace", "Trace", "set", "Logger/Datasets/Data/MDF/Trace", "master", "Timelog",
                "rename", "Logger/Datasets/Data/MDF/Timelog", "Log", "add", "Logger/Formulas", "FormulaPacket", "Spare", "check");

            Assert.That(Node(configuration, "Logger/Datasets/Data/MDF/Trace").GetParameter("master"), Is.EqualTo("Log"));
            StringAssert.Contains("Logger/Formulas/Spare: Warning: The signal is not recorded.", output);
        }

        [Test]
        public void LicencesAreThoseOfTheConfiguredFeatures()
        {
            var configuration = Program.Load(Sample("editing.xml"));

            // The whole output is one line naming the licence the configuration needs.
            Assert.That(Run(configuration, "licences"), Is.EqualTo("Required licenses: EDITION_LE" + Environment.NewLine));
        }
    }
}
