/*
 * Reads back what the plug-in writes, by two routes. The first runs the example executable as a
 * separate Mono process, with HOME and TMPDIR pointing into the test's folder. A container
 * exported there is reopened and exported again, and Entry pulls single files out of both
 * containers for comparison. The second reads a hand-written datalog.cfg with
 * DatalogConfigurationReader and copies one value back into a loaded system.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using EldeLio.Example;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using NUnit.Framework;

namespace EldeLio.Tests.Read
{
    /// <summary>
    /// Reading back what the plug-in writes: a container the example exported opened again by the example's open
    /// (run as a user runs it, with the XETK user files switched on in the registry of its own home), and a datalog.cfg
    /// read by DatalogConfigurationReader.
    /// </summary>
    public class ReadBackTests : DirectoryTests
    {
        /// <summary>
        /// Writes a project whose database and XETK CPU file point into the test's folder. The
        /// leading comma in the CPU description list leaves the first device's slot empty and gives
        /// the file to the second device.
        /// </summary>
        private string Project()
        {
            string path = PathTo("project.xml");
            File.WriteAllText(path, $@"<project version=""18.2.0"">
  <node typeName=""DatalogConfiguration"" name=""Configuration"">
    <node typeName=""SystemLoggerArcos15"" name=""Logger"">
      <node typeName=""ConnectorCan"" name=""CAN 01"">
        <parameter name=""num"" type=""ushort"">1</parameter>
        <parameter name=""BaudRate"" type=""double"">500000</parameter>
        <node typeName=""ExternalFiles"" name=""Files"">
          <node typeName=""ExternalFileCANdb"" name=""vehicle.dbc""><parameter name=""fileLocation"" type=""string"">{TestDirectory}/vehicle.dbc</parameter></node>
        </node>
        <node typeName=""CanEcuConfiguration"" name=""ECUs"">
          <node typeName=""CanEcu"" name=""Engine"">
            <node typeName=""CanProtocolXcp"" name=""XCP"">
              <parameter name=""xetkScriptName"" type=""string"">xetk_lua</parameter>
              <parameter name=""xetkScriptBase64"" type=""string"">G0x1YQ==</parameter>
              <parameter name=""xetkDevice2Name"" type=""string"">XETK-S30.0C</parameter>
              <parameter name=""xetkFilesCsvCpuDesc"" type=""string"">,{TestDirectory}/cpu.xml</parameter>
            </node>
          </node>
        </node>
      </node>
    </node>
  </node>
</project>");
            return path;
        }

        /// <summary>Runs the example; its home (Mono's registry) and temp folder are below the test's folder.</summary>
        private int Example(out string error, params string[] args)
        {
            string exe = Path.Combine(TestContext.CurrentContext.TestDirectory, "EldeLio.Example.exe");
            // Each argument is wrapped in double quotes, so paths containing spaces stay one
            // argument.
            var startInfo = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // Mono keeps its registry below HOME, so the registry values written by a test under
            // home reach the child process.
            startInfo.EnvironmentVariables["HOME"] = PathTo("home");
            startInfo.EnvironmentVariables["TMPDIR"] = Directory.CreateDirectory(PathTo("tmp")).FullName;
            using (var process = Process.Start(startInfo))
            {
                // Standard output is read to the end and discarded; only standard error is handed
                // back for assertion messages.
                process.StandardOutput.ReadToEnd();
                error = process.StandardError.ReadToEnd();
                // Waits at most 60 seconds for the process to exit.
                Assert.That(process.WaitForExit(60000), Is.True, "the example did not exit");
                return process.ExitCode;
            }
        }

        /// <summary>
        /// Returns the named entry's bytes decoded as ISO-8859-1, or null when no entry has that
        /// name.
        /// </summary>
        private static string Entry(string container, string name)
        {
            using (var tar = new TarInputStream(new GZipInputStream(File.OpenRead(container)), Encoding.UTF8))
            {
                for (var entry = tar.GetNextEntry(); entry != null; entry = tar.GetNextEntry())
                {
                    if (entry.Name == name)
                    {
                        var content = new MemoryStream();
                        tar.CopyEntryContents(content);
                        return Encoding.GetEncoding("ISO-8859-1").GetString(content.ToArray());
                    }
                }
            }
            return null;
        }

        [Test]
        public void OpenedContainerExportsTheSameCfgAndCarriesItsFilesOn()
        {
            // The path of Mono's registry key for the plug-in below the child's HOME. Its
            // values.xml switches XetkBinaryScriptSupported on.
            string registryKey = Path.Combine(TestDirectory, "home", ".mono", "registry", "CurrentUser", "software", "calvetix", "ipemotion", "datalogconfiguration");
            Directory.CreateDirectory(registryKey);
            File.WriteAllText(Path.Combine(registryKey, "values.xml"), @"<values><value name=""XetkBinaryScriptSupported"" type=""string"">1</value></values>");
            File.WriteAllText(PathTo("vehicle.dbc"), "VERSION \"\"\r\n");
            File.WriteAllText(PathTo("cpu.xml"), "<cpu/>");
            string project = Project(), first = PathTo("first.ccmc"), cfg = PathTo("again.cfg"), next = PathTo("next.ccmc");

            Assert.That(Example(out string error, project, "container", first), Is.EqualTo(0), error);
            // The source files are deleted, so the second run can only take them from the first
            // container.
            File.Delete(PathTo("vehicle.dbc"));
            File.Delete(PathTo("cpu.xml"));
            // One run opens the container, exports the cfg and writes the next container, in that
            // order.
            Assert.That(Example(out error, project, "open", first, "export", cfg, "container", next), Is.EqualTo(0), error);

            StringAssert.Contains("  luascript='xetk_lua'\r\n", File.ReadAllText(cfg));
            Assert.That(File.ReadAllText(cfg), Is.EqualTo(Entry(first, "deviceconf/datalog/datalog.cfg")));
            Assert.That(Entry(next, "descriptionfiles/vehicle.dbc"), Is.EqualTo("VERSION \"\"\r\n"));
            // The XETK user file is carried on as a user file whose name joins ECU name, device
            // type and original file name.
            Assert.That(Entry(next, "userfiles/Engine_XETK-S30.0C_cpu.xml"), Is.EqualTo("<cpu/>"));
        }

        [Test]
        public void OpenRefusesAnEntryOutsideTheTargetFolder()
        {
            string container = PathTo("evil.ccmc");
            using (var tar = new TarOutputStream(new GZipOutputStream(File.Create(container)), Encoding.UTF8))
            {
                // An entry name that climbs one folder above the folder it is extracted into.
                var entry = TarEntry.CreateTarEntry("../evil.txt");
                entry.Size = 4;
                tar.PutNextEntry(entry);
                tar.Write(Encoding.ASCII.GetBytes("evil"), 0, 4);
                tar.CloseEntry();
            }

            // Open must fail with exit code 1 and report the offending entry on standard error.
            Assert.That(Example(out string error, Project(), "open", container), Is.EqualTo(1));
            StringAssert.Contains("Archive entry '../evil.txt' lies outside the destination folder.", error);
            // No file was written beside the container's folder.
            Assert.That(File.Exists(PathTo("evil.txt")), Is.False);
        }

        [Test]
        public void DatalogCfgComesBackBySectionsParametersAndVersions()
        {
            string cfg = PathTo("datalog.cfg");
            // Written in ISO-8859-1 with a comment line, two sibling accesspoint sections and a
            // non-ASCII character in an alias.
            File.WriteAllText(cfg, "<settings>\r\n  systemname='Logger'\r\n  datapartitionreserve=0.2\r\n  compatible_versions=datalog+2.4.0-2.6.99\r\n" +
                "  # comment\r\n  <datatransfer>\r\n    <wlan>\r\n      <accesspoint>\r\n        ssid='Workshop'\r\n      </accesspoint>\r\n" +
                "      <accesspoint>\r\n        ssid='Yard'\r\n      </accesspoint>\r\n    </wlan>\r\n  </datatransfer>\r\n" +
                "  <can>\r\n    <canch>\r\n      num=1\r\n      alias='Fahrzeug-CAN Öl'\r\n    </canch>\r\n  </can>\r\n</settings>\r\n",
                Encoding.GetEncoding("ISO-8859-1"));
            var system = (IMalNode)Program.Load(Project()).ChildMalNodeList.OfType<IMalSystem>().First();

            using (var reader = DatalogConfigurationReader.Create(cfg))
            {
                reader.ReadAll();

                // compatible_versions datalog+2.4.0-2.6.99 gives min 2.4.0 and max 2.6.99.
                Assert.That(reader.GetVersions(out string min, out string max), Is.True);
                Assert.That(min + " " + max, Is.EqualTo("2.4.0 2.6.99"));
                // List gives the dotted path of each section in file order and keeps a path once
                // per occurrence, so accesspoint appears twice.
                Assert.That(reader.List(), Is.EqualTo(new[] { "settings", "settings.datatransfer", "settings.datatransfer.wlan",
                    "settings.datatransfer.wlan.accesspoint", "settings.datatransfer.wlan.accesspoint", "settings.can", "settings.can.canch" }));
                Assert.That(reader.Count(), Is.EqualTo(6));
                // The parameter values keep their single quotes, and both accesspoint children are
                // returned in file order.
                Assert.That(reader.Find("settings.datatransfer.wlan").CfgNodeChildList.Cast<CfgNode>().Select(x => x.ParameterList["ssid"].Single()),
                    Is.EqualTo(new[] { "'Workshop'", "'Yard'" }));
                // The non-ASCII alias must come back unchanged after the ISO-8859-1 read.
                Assert.That(reader.Find("settings.can.canch").ParameterList["alias"].Single(), Is.EqualTo("'Fahrzeug-CAN Öl'"));
                // A section that the file doesn't contain is returned as null.
                Assert.That(reader.Find("settings.lin"), Is.Null);

                // Find without a path gives the root settings section. PercentToDecimal turns the
                // file's 0.2 into the 20 stored on the node.
                reader.Find().SetMalNodeParameter(system, "datapartitionreserve", DatalogParameterType.PercentToDecimal);
                Assert.That((double)system.GetParameter("datapartitionreserve"), Is.EqualTo(20).Within(1e-9));
            }
        }
    }
}
