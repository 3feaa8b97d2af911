/*
 * Runs the host program's Convert command on the one ECU of a small project and checks what the
 * conversion leaves behind. WriteProject writes project.xml before each test. Convert writes the
 * given A2L text to ecu.a2l, loads the project, runs the command and asserts the exit code. The
 * success test opens the written container to reach its cfginclude text and checks the signals in
 * it. The failure test checks only that no output file exists and that the console file holds the
 * parse error.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using EldeLio.Configuration.HelperClasses;
using EldeLio.Example;
using NUnit.Framework;

namespace EldeLio.Tests.Tools
{
    /// <summary>The host's Convert command to an Ecu: the converter (stand-in under the plug-in's data path), then the CCMI.</summary>
    public class A2LConversionTests : DirectoryTests
    {
        /// <summary>
        /// Node path to the ECU, built from the name attributes of the nested nodes in
        /// WriteProject; renaming any of those nodes breaks the command's target.
        /// </summary>
        private const string Ecu = "Logger 1/CAN 01/ECUs/ECU 1";

        [SetUp]
        public void WriteProject()
        {
            // A minimal tree: configuration, logger, CAN connector, ECU list and one ECU with a
            // CCP protocol child, whose names make up the Ecu path.
            File.WriteAllText(PathTo("project.xml"), @"<project version=""18.2.0"">
  <node typeName=""DatalogConfiguration"" name=""Configuration"">
    <node typeName=""SystemLoggerArcos15"" name=""Logger 1"">
      <node typeName=""ConnectorCan"" name=""CAN 01"">
        <node typeName=""CanEcuConfiguration"" name=""ECUs"">
          <node typeName=""CanEcu"" name=""ECU 1"">
            <node typeName=""CanProtocolCcp"" name=""CCP"" />
          </node>
        </node>
      </node>
    </node>
  </node>
</project>");
        }

        private string Convert(string a2lText, string output, string console)
        {
            string a2l = PathTo("ecu.a2l");
            File.WriteAllText(a2l, a2lText);
            var configuration = Program.Load(PathTo("project.xml"));
            // The fourth argument is one semicolon-separated string: the A2L path, the output
            // path, -i and, only when a console path is given, "-o <path>". The expected exit code
            // is tied to that choice: 0 with no console file, 1 with one, so only the failing test
            // passes a console path.
            Assert.That(Program.Run(configuration, new[] { "command", Ecu, "Convert", $"{a2l};{output};-i" + (console == null ? "" : ";-o " + console) }),
                Is.EqualTo(console == null ? 0 : 1));
            // Returns the requested output path unchanged, so callers must check for themselves
            // whether the file exists.
            return output;
        }

        [Test]
        public void ConvertCommandWritesTheCcmiWithOneSignalPerMeasurement()
        {
            string ccmi = Convert(@"/begin PROJECT P """" /begin MODULE M """"
  /begin MOD_PAR """" EPK ""EPK_1.2"" /end MOD_PAR
  /begin MEASUREMENT EngineSpeed ""Engine speed"" UWORD CM_rpm 0 0 0 8000 ECU_ADDRESS 0x1234 /end MEASUREMENT
  /begin MEASUREMENT Coolant ""Coolant temperature"" SWORD CM_degC 0 0 -40 150 /end MEASUREMENT
/end MODULE /end PROJECT", PathTo("ecu1.ccmi"), null);

            // The .ccmi is a container. Import unpacks it so the cfginclude path can be asked for,
            // and the text is read into memory before CleanUp, so the checks below work on the
            // string alone.
            var container = new DataLogContainerReader();
            container.Import(ccmi);
            string cfginclude = container.GetCfgincludeFilePath();
            string text = File.ReadAllText(cfginclude);
            using (var reader = DatalogConfigurationReader.Create(cfginclude))
            {
                reader.ReadAll();
                Assert.That(reader.GetVersions(out string min, out string max), Is.True);
                // The version range is the minimum and maximum joined by a space, as GetVersions
                // reported them.
                Assert.That(min + " " + max, Is.EqualTo("2019.06.2 2019.06.99"));
            }
            container.CleanUp();

            Assert.That(Path.GetFileName(cfginclude), Is.EqualTo("ecu1.cfginclude"));
            // The two MEASUREMENT blocks give exactly two signals. The EPK in MOD_PAR becomes the
            // version line, the ECU node's name becomes the namespace, and only EngineSpeed has
            // ECU_ADDRESS 0x1234, which becomes its address line.
            Assert.That(Regex.Matches(text, "<signal>").Count, Is.EqualTo(2));
            StringAssert.Contains("  version='EPK_1.2'\r\n", text);
            StringAssert.Contains("    name='EngineSpeed'\r\n    namespace='ECU 1'\r\n    comment='Engine speed'\r\n", text);
            StringAssert.Contains("    address=0x1234\r\n", text);
        }

        [Test]
        public void FailedConversionLeavesTheErrorAndTheConvertersOutput()
        {
            string console = PathTo("console.txt");
            // MEASUREMENT is opened but never closed before /end PROJECT, so conversion fails. The
            // output is named .cfginclude here and must not be created.
            string output = Convert("/begin PROJECT P \"\" /begin MEASUREMENT X \"\" UBYTE NO 0 0 0 1 /end PROJECT",
                PathTo("ecu1.cfginclude"), console);

            Assert.That(File.Exists(output), Is.False);
            StringAssert.Contains("/end PROJECT does not close /begin MEASUREMENT", File.ReadAllText(console));
        }
    }
}
