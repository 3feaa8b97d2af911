/*
 * Checks the plug-in's rules for adding nodes, changing a node's type and pasting nodes, through
 * the example host's commands, followed each time by an export. Every test reloads the same truck
 * project in SetUp, runs a command list that ends in "export" while the console is captured, and
 * then looks at the printed outcomes, the node tree and the exported settings. Nodes are found by
 * slash paths below the configuration.
 */
using System;
using System.IO;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Host;
using EldeLio.Example;
using NUnit.Framework;

namespace EldeLio.Tests.Editing
{
    /// <summary>The plug-in's rules for adding, changing the type of and pasting nodes, asked by the example host.</summary>
    public class AddChangePasteTests : DirectoryTests
    {
        /// <summary>
        /// The Drive dataset holds an MDF file with two signal groups linked to formulas; the Park
        /// dataset holds an MDF file with an empty timelog and two bus traces on CAN 1, where only
        /// Trace has TraceChannel set.
        /// </summary>
        private const string Project = @"<project version=""18.2.0"">
  <node typeName=""DatalogConfiguration"" name=""Configuration"">
    <node typeName=""SystemLoggerUcros"" name=""Truck"">
      <node typeName=""ConnectorCan"" name=""CAN 1""><parameter name=""num"" type=""ushort"">1</parameter></node>
      <node typeName=""FormulaModule"" name=""Formulas"">
        <node typeName=""FormulaPacket"" name=""Speed""><parameter name=""term"" type=""string"">12</parameter></node>
        <node typeName=""FormulaPacket"" name=""Load""><parameter name=""term"" type=""string"">""Speed"" * 2</parameter></node>
      </node>
      <node typeName=""Datasets"" name=""Datasets"">
        <node typeName=""Dataset"" name=""Drive"">
          <node typeName=""Dataset FileFormat MDF4.1"" name=""MDF"">
            <node typeName=""Timelog"" name=""Timelog"">
              <node typeName=""TimelogSignalGroup"" name=""Fast"">
                <node typeName=""TimelogSignalGroupChannelLink"" name=""Speed""><parameter name=""LinkedChannel"" type=""string"">Formulas/Speed</parameter></node>
              </node>
              <node typeName=""TimelogSignalGroup"" name=""Slow"">
                <node typeName=""TimelogSignalGroupChannelLink"" name=""Load""><parameter name=""LinkedChannel"" type=""string"">Formulas/Load</parameter></node>
              </node>
            </node>
          </node>
        </node>
        <node typeName=""Dataset"" name=""Park"">
          <node typeName=""Dataset FileFormat MDF4.1"" name=""MDF"">
            <node typeName=""Timelog"" name=""Timelog"" />
            <node typeName=""BusTrace"" name=""Trace""><node typeName=""BusTraceChannel"" name=""CAN 1""><parameter name=""TraceChannel"" type=""bool"">true</parameter></node></node>
            <node typeName=""BusTrace"" name=""Spare""><node typeName=""BusTraceChannel"" name=""CAN 1"" /></node>
          </node>
        </node>
      </node>
    </node>
  </node>
</project>";

        /// <summary>
        /// Set anew by SetUp before each test, so no test sees another test's changes.
        /// </summary>
        private MalConfiguration _configuration;

        [SetUp]
        public void LoadProject()
        {
            File.WriteAllText(PathTo("project.xml"), Project);
            _configuration = Program.Load(PathTo("project.xml"));
        }

        /// <summary>Runs the actions and the export after them; returns what they print.</summary>
        private string RunAndExport(params string[] actions)
        {
            // The current writer is kept so it can be put back in the finally block, even when the
            // assertion fails.
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // The export is appended to every action list, so each test also checks that the
                // changed tree still exports and that Run returns 0.
                Assert.That(Program.Run(_configuration, actions.Concat(new[] { "export", PathTo("datalog.cfg") }).ToArray()), Is.EqualTo(0));
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        private IMalNode Node(string path)
        {
            // Starts at the configuration and takes the single child of each name in turn, so
            // "Truck/CAN 1" reaches the connector; a missing or repeated name throws.
            return path.Split('/').Aggregate((IMalNode)_configuration, (node, name) => node.ChildMalNodeList.Single(x => x.Name == name));
        }

        [Test]
        public void AddIsRefusedByTheParentsCheckAndByThePredicateTheDescriptionNames()
        {
            // A DLT file format under the Drive dataset, then two Runstate nodes under CAN 1.
            string output = RunAndExport("add", "Truck/Datasets/Drive", "Dataset FileFormat DLT", "DLT",
                "add", "Truck/CAN 1", "Runstate", "State", "add", "Truck/CAN 1", "Runstate", "Again");

            // Refused lines print the full path and type name; a refused add leaves no node
            // behind.
            StringAssert.Contains("add Truck/Datasets/Drive/DLT (Dataset FileFormat DLT) refused\n", output);
            // The first Runstate is added and the second is refused, so CAN 1 takes only one; the
            // next line printed is the export's.
            StringAssert.Contains("added Truck/CAN 1/State (Runstate)\nadd Truck/CAN 1/Again (Runstate) refused\nexported ", output);
            // The refused DLT format left Drive with its MDF file only.
            Assert.That(Node("Truck/Datasets/Drive").ChildMalNodeList.Select(x => x.Name), Is.EqualTo(new[] { "MDF" }));
        }

        /// <summary>
        /// Only a file format of the same class; an MDF 4.1 file turned ATFX keeps one signal group with every signal,
        /// at the signal groups' rate (a trigger group's rate goes to the trigger group).
        /// </summary>
        [Test]
        public void ChangeToAnotherClassIsRefusedAndToAtfxMergesTheSignalGroups()
        {
            // A trigger group with rate 50 is added first; the change to Vector BLF must be
            // refused, and the change to ATFX accepted.
            string output = RunAndExport("add", "Truck/Datasets/Drive/MDF/Timelog", "TimelogTriggerGroup", "Events",
                "set", "Truck/Datasets/Drive/MDF/Timelog/Events", "StorageRate", "50",
                "change", "Truck/Datasets/Drive/MDF", "Dataset FileFormat Vector BLF",
                "change", "Truck/Datasets/Drive/MDF", "Dataset FileFormat ATFX");

            // The refusal prints the node path followed by the plug-in's reason text.
            StringAssert.Contains("change Truck/Datasets/Drive/MDF refused: The component cannot be changed to this type.\n", output);
            // After the change to ATFX the timelog keeps "Fast", which now holds every signal, and
            // "Events"; "Slow" is gone.
            Assert.That(Node("Truck/Datasets/Drive/MDF/Timelog").ChildMalNodeList.Select(x => x.Name), Is.EqualTo(new[] { "Fast", "Events" }));
            // The merged signals are written straight in the timelog with the groups' rate of
            // 0.01, Speed before Load as in the former groups.
            StringAssert.Contains("<timelog>\r\n        name='Timelog'\r\n        datafile='MDF'\r\n        samplerate=0.01\r\n"
                + "        <signal>\r\n          name='Speed'\r\n        </signal>\r\n        <signal>\r\n          name='Load'\r\n        </signal>\r\n      </timelog>",
                File.ReadAllText(PathTo("datalog.cfg")));
        }

        /// <summary>A bus trace goes only below a file format that writes one: it stays with an MDF 4.1 file turned ATFX.</summary>
        [Test]
        public void BusTraceStaysBelowTheFileFormatsThatWriteOne()
        {
            // Park's MDF turns ATFX, then a GPX format is added and given a bus trace.
            string output = RunAndExport("change", "Truck/Datasets/Park/MDF", "Dataset FileFormat ATFX",
                "add", "Truck/Datasets/Park", "Dataset FileFormat GPX", "GPX", "add", "Truck/Datasets/Park/GPX", "BusTrace", "Trace");

            // GPX does not write a bus trace, so adding one below it is refused.
            StringAssert.Contains("add Truck/Datasets/Park/GPX/Trace (BusTrace) refused\n", output);
            // After the change, Timelog is the only child left under Park's MDF node.
            Assert.That(Node("Truck/Datasets/Park/MDF").ChildMalNodeList.Select(x => x.Name), Is.EqualTo(new[] { "Timelog" }));
        }

        /// <summary>A signal group goes below the timelog it is pasted on; a bus trace channel lands on the channel of its name.</summary>
        [Test]
        public void PasteGoesBelowTheTargetOrOntoTheNodeItNames()
        {
            // "Slow" is pasted onto Park's timelog, and Trace's CAN 1 channel onto the Spare
            // trace, which already has a CAN 1 channel.
            RunAndExport("paste", "Truck/Datasets/Drive/MDF/Timelog/Slow", "Truck/Datasets/Park/MDF/Timelog",
                "paste", "Truck/Datasets/Park/MDF/Trace/CAN 1", "Truck/Datasets/Park/MDF/Spare");

            // Spare still has one CAN 1, so the pasted channel replaced the existing one of that
            // name instead of being added next to it.
            Assert.That(Node("Truck/Datasets/Park/MDF/Spare").ChildMalNodeList.Count(x => x.Name == "CAN 1"), Is.EqualTo(1));
            string cfg = File.ReadAllText(PathTo("datalog.cfg"));
            // The pasted group is exported as a periodic group at 0.01 with its Load signal,
            // inside Park's timelog and ahead of the traces.
            StringAssert.Contains("<group>\r\n          name='Slow'\r\n          sampletype=periodic\r\n          samplerate=0.01\r\n"
                + "          <signal>\r\n            name='Load'\r\n          </signal>\r\n        </group>\r\n      </timelog>\r\n      <trace>\r\n        name='Trace'", cfg);
            // Spare now exports a CAN bus on channel 1, taken from the pasted channel, whose
            // TraceChannel is set.
            StringAssert.Contains("name='Spare'\r\n        datafile='MDF'\r\n        traceinternalevents=0\r\n        <bus>\r\n          bustype=can\r\n          chnum=1\r\n", cfg);
        }

        /// <summary>A pasted node is set up as a loaded one: a bus trace pasted below another file format exports its bus.</summary>
        [Test]
        public void PastedBusTraceExportsItsBus()
        {
            // A Vector BLF format is added to Park, and Park's MDF trace is pasted below it.
            RunAndExport("add", "Truck/Datasets/Park", "Dataset FileFormat Vector BLF", "BLF", "paste", "Truck/Datasets/Park/MDF/Trace", "Truck/Datasets/Park/BLF");

            // The pasted trace exports with datafile 'BLF', a relative time stamp format and its
            // CAN bus on channel 1, as a loaded trace would.
            StringAssert.Contains("name='Trace'\r\n        datafile='BLF'\r\n        traceinternalevents=0\r\n        timestampformat=relative\r\n"
                + "        <bus>\r\n          bustype=can\r\n          chnum=1\r\n", File.ReadAllText(PathTo("datalog.cfg")));
        }
    }
}
