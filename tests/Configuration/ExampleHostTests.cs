/*
 * Builds a small logger project from three values, loads it with the example host and runs its
 * "export" command to write the logger's settings file. The helper interpolates the UPS thresholds
 * and the display language into the project XML before loading. The test then reads the settings
 * as ISO-8859-1 and checks the system name, the UPS block and the language line.
 */
using System.IO;
using EldeLio.Example;
using NUnit.Framework;

namespace EldeLio.Tests.Configuration
{
    public class ExampleHostTests : DirectoryTests
    {
        /// <summary>
        /// The two doubles and the byte go straight into the parameter texts, so whatever the
        /// interpolation prints is what the loader parses.
        /// </summary>
        private string WriteProject(double chargeThreshold, double timeThreshold, byte language)
        {
            string path = PathTo("project.xml");
            File.WriteAllText(path, $@"<project version=""18.2.0"">
  <node typeName=""DatalogConfiguration"" name=""Configuration"">
    <node typeName=""SystemLoggerArcos15"" name=""Logger 1"">
      <node typeName=""Displays"" name=""Displays"">
        <parameter name=""defaultlanguage"" type=""byte"">{language}</parameter>
        <parameter name=""displaytriggerpersistence"" type=""byte"">0</parameter>
        <node typeName=""Display LANTAVIO"" name=""Display"" />
      </node>
      <node typeName=""InternalSignals"" name=""Internal signals"">
        <node typeName=""Ups"" name=""UPS"">
          <parameter name=""enableChargeThreshold"" type=""bool"">true</parameter>
          <parameter name=""charge_threshold"" type=""double"">{chargeThreshold}</parameter>
          <parameter name=""enableTimeThreshold"" type=""bool"">true</parameter>
          <parameter name=""time_threshold"" type=""double"">{timeThreshold}</parameter>
        </node>
      </node>
    </node>
  </node>
</project>");
            return path;
        }

        [Test]
        public void ExportWritesTheProjectsSettings()
        {
            // Charge threshold 80, time threshold 12.4, language 1; a successful Run returns 0.
            var configuration = Program.Load(WriteProject(80, 12.4, 1));
            string cfg = PathTo("datalog.cfg");

            Assert.That(Program.Run(configuration, new[] { "export", cfg }), Is.EqualTo(0));

            string text = File.ReadAllText(cfg, System.Text.Encoding.GetEncoding("ISO-8859-1"));
            // The settings start with the settings tag and the logger's name in quotes, each line
            // ending in CRLF.
            StringAssert.StartsWith("<settings>\r\n  systemname='Logger 1'\r\n", text);
            // The time threshold of 12.4 appears as 12, so the export writes it as a whole number;
            // shutdown_condition_disable_time=-1 is written although the project never sets it.
            StringAssert.Contains("  <ups>\r\n    charge_threshold=80\r\n    time_threshold=12\r\n    shutdown_condition_disable_time=-1\r\n  </ups>\r\n", text);
            // The language byte 1 is exported as the code "fr".
            StringAssert.Contains("  defaultlanguage=fr\r\n", text);
        }
    }
}
