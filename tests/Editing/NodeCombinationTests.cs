/*
 * Starts each test from a small project: a CAN connector with a UDS job sequence, and a dataset
 * whose bus trace links that connector. The tests then check nodes that depend on other nodes. One
 * adds a diagnostic trace and switches on a job; the other adds an Ethernet connector, switches
 * its trace link on and deletes the connector again. Both drive Program.Run and check the exported
 * text.
 */
using System.IO;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using EldeLio.Example;
using NUnit.Framework;

namespace EldeLio.Tests.Editing
{
    /// <summary>Nodes that work with others: links to connectors and diagnostic jobs, flags the user switches on them.</summary>
    public class NodeCombinationTests : DirectoryTests
    {
        /// <summary>
        /// Action paths start at the system "Truck". The job sequence "Faults" with its job "Read"
        /// under station "UDS" feeds the diagnostic test, and the trace's only link is "CAN 1".
        /// </summary>
        private const string Project = @"<project version=""18.2.0"">
  <node typeName=""DatalogConfiguration"" name=""Configuration"">
    <node typeName=""SystemLoggerArcos15"" name=""Truck"">
      <node typeName=""ConnectorCan"" name=""CAN 1"">
        <parameter name=""num"" type=""ushort"">1</parameter>
        <parameter name=""BaudRate"" type=""double"">500000</parameter>
        <parameter name=""SamplePoint"" type=""double"">80</parameter>
        <parameter name=""UseAcknowledge"" type=""bool"">true</parameter>
        <node typeName=""CanEcuConfiguration"" name=""Database"">
          <node typeName=""CanEcu"" name=""Gearbox"">
            <node typeName=""CanProtocolUds"" name=""UDS"">
              <node typeName=""DiagnosticUnit"" name=""Unit"">
                <node typeName=""DiagnosticJobSequence"" name=""Faults""><node typeName=""DiagnosticJob"" name=""Read"" /></node>
              </node>
            </node>
          </node>
        </node>
      </node>
      <node typeName=""Datasets"" name=""Datasets"">
        <node typeName=""Dataset"" name=""Drive"">
          <parameter name=""alias"" type=""string"">drv</parameter>
          <node typeName=""Dataset FileFormat MDF4.1"" name=""MDF"">
            <node typeName=""BusTrace"" name=""Trace""><node typeName=""BusTraceChannel"" name=""CAN 1"" /></node>
          </node>
        </node>
      </node>
    </node>
  </node>
</project>";

        [SetUp]
        public void WriteProject()
        {
            // Rewritten before every test, so edits saved by one test never reach the next.
            File.WriteAllText(PathTo("project.xml"), Project);
        }

        [Test]
        public void DiagnosticTraceWritesItsSwitchedOnJobAndOpensAgain()
        {
            var configuration = Program.Load(PathTo("project.xml"));

            // "Jobs/Faults" is set without being added, so adding the diagnostic trace creates an
            // entry for the existing job sequence.
            Assert.That(Program.Run(configuration, new[] { "add", "Truck/Datasets/Drive", "Dataset FileFormat Diagnostic Default", "Diag",
                "add", "Truck/Datasets/Drive/Diag", "ProtocolDiagnosticTrace", "Jobs", "set", "Truck/Datasets/Drive/Diag/Jobs/Faults", "traceJob", "true",
                "export", PathTo("a.cfg"), "save", PathTo("saved.xml") }), Is.EqualTo(0));
            // The saved project, reopened and exported, must give exactly the first export.
            Assert.That(Program.Run(Program.Load(PathTo("saved.xml")), new[] { "export", PathTo("b.cfg") }), Is.EqualTo(0));

            string cfg = File.ReadAllText(PathTo("a.cfg"));
            StringAssert.Contains("<diag>\r\n        name='Diag'\r\n        datafileformat=default\r\n        usecomments=no\r\n        <udsjob>\r\n          name='Faults'\r\n", cfg);
            StringAssert.Contains("<service>\r\n            name='Read'\r\n", cfg);
            StringAssert.Contains("<station>\r\n            name='UDS'\r\n", cfg);
            Assert.That(File.ReadAllText(PathTo("b.cfg")), Is.EqualTo(cfg));
        }

        /// <summary>An Ethernet connector gets its bus trace link at once; the user switches the link on, and it goes with the connector.</summary>
        [Test]
        public void EthernetConnectorsTraceLinkIsSwitchedOnAndGoesWithIt()
        {
            var configuration = Program.Load(PathTo("project.xml"));
            // The trace is reached by position: system, Datasets, first dataset, its MDF file
            // format, then its first child. It is held across both runs, so the final check sees
            // what the delete did to this same object.
            IMalNode trace = configuration.ChildMalNodeList[0].ChildMalNodeList.Single(x => x.Name == "Datasets").ChildMalNodeList[0].ChildMalNodeList[0].ChildMalNodeList[0];

            Assert.That(Program.Run(configuration, new[] { "add", "Truck", "ConnectorEthFront", "LAN", "set", "Truck/Datasets/Drive/MDF/Trace/LAN", "TraceChannel", "true",
                "export", PathTo("a.cfg") }), Is.EqualTo(0));
            // The Ethernet link is written as the trace's last bus, of type ethernet on channel 1.
            StringAssert.Contains("<bus>\r\n          bustype=ethernet\r\n          chnum=1\r\n        </bus>\r\n      </trace>", File.ReadAllText(PathTo("a.cfg")));

            Assert.That(Program.Run(configuration, new[] { "delete", "Truck/LAN" }), Is.EqualTo(0));
            // Deleting the connector removed its link, leaving only the original CAN link.
            Assert.That(trace.ChildMalNodeList.Select(x => x.Name), Is.EqualTo(new[] { "CAN 1" }));
        }
    }
}
