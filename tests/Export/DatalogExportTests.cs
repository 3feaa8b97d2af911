/*
 * Checks the text of datalog.cfg section by section. Each test joins XML fragments into a Logger
 * system, writes them as project.xml and loads them through the example host. It then feeds the
 * nodes the Logger picks for the main configuration to DoMainConfigExport, with a TestWriter
 * capturing the output. AssertInOrder only checks that expected CRLF snippets occur in order, so
 * unrelated lines between them may change freely. Sub-configuration and container tests instead
 * run the host's commands or ExportContainer on the loaded project, then unpack the resulting
 * tar.gz into a map from entry name to text.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using EldeLio.Configuration.Tests;
using EldeLio.Example;
using NUnit.Framework;

namespace EldeLio.Tests.Export
{
    /// <summary>
    /// The sections of datalog.cfg, each family exported by Logger.DoMainConfigExport from a small project that the example
    /// host loads; the sub-configuration and the container through the example's actions.
    /// </summary>
    public class DatalogExportTests : DirectoryTests
    {
        /// <summary>
        /// One CAN channel at 500000 baud carrying one free-running message with CanID 291:
        /// EngineSpeed in bits 0 to 15 and EngineTemp in bits 16 to 23. The other fragments link to
        /// these signals by their full path below the system, so renaming any node on that path
        /// breaks those links.
        /// </summary>
        private const string Can01 = @"
      <node typeName=""ConnectorCan"" name=""CAN 01"">
        <parameter name=""num"" type=""ushort"">1</parameter>
        <parameter name=""BaudRate"" type=""double"">500000</parameter>
        <node typeName=""CanEcuConfiguration"" name=""Database"">
          <node typeName=""CanEcu"" name=""Vehicle"">
            <node typeName=""CanProtocolFreerunning"" name=""Free running"">
              <node typeName=""MessageCanDb"" name=""EngineData"">
                <parameter name=""CanID"" type=""uint"">291</parameter>
                <node typeName=""SignalCanDb"" name=""EngineSpeed"">
                  <parameter name=""StartBit"" type=""int"">0</parameter>
                  <parameter name=""BitCount"" type=""int"">16</parameter>
                </node>
                <node typeName=""SignalCanDb"" name=""EngineTemp"">
                  <parameter name=""StartBit"" type=""int"">16</parameter>
                  <parameter name=""BitCount"" type=""int"">8</parameter>
                </node>
              </node>
            </node>
          </node>
        </node>
      </node>";

        /// <summary>
        /// A standard trigger and a level trigger with one level. The quoted signal names in their
        /// terms are what the export turns into single-quoted signal references; &amp;gt; is XML
        /// escaping for the greater-than sign.
        /// </summary>
        private const string Triggers = @"
      <node typeName=""Triggers"" name=""Triggers"">
        <node typeName=""TriggerStandard"" name=""Hot"">
          <parameter name=""term"" type=""string"">""EngineTemp"" &gt; 90</parameter>
        </node>
        <node typeName=""TriggerLevel"" name=""Speed levels"">
          <node typeName=""TriggerLevelLevel"" name=""Level 1"">
            <parameter name=""setterm"" type=""string"">""EngineSpeed"" &gt; 3000</parameter>
          </node>
        </node>
      </node>";

        /// <summary>
        /// A dataset with alias ds1 whose MDF 4.1 file holds a timelog group at storage rate 10 and
        /// a trace of CAN channel 1. Several tests edit this text with string Replace, so the
        /// replaced tags must stay exactly as written here.
        /// </summary>
        private const string Dataset = @"
      <node typeName=""Datasets"" name=""Datasets"">
        <node typeName=""Dataset"" name=""Dataset 1"">
          <parameter name=""alias"" type=""string"">ds1</parameter>
          <node typeName=""Dataset FileFormat MDF4.1"" name=""MDF"">
            <node typeName=""Timelog"" name=""Timelog 1"">
              <node typeName=""TimelogSignalGroup"" name=""Group"">
                <parameter name=""StorageRate"" type=""double"">10</parameter>
                <node typeName=""TimelogSignalGroupChannelLink"" name=""EngineSpeed"">
                  <parameter name=""LinkedChannel"" type=""string"">CAN 01/Database/Vehicle/Free running/EngineData/EngineSpeed</parameter>
                </node>
              </node>
            </node>
            <node typeName=""BusTrace"" name=""Trace 1"">
              <node typeName=""BusTraceChannel"" name=""CAN 01"">
                <parameter name=""chnum"" type=""ushort"">1</parameter>
                <parameter name=""TraceChannel"" type=""bool"">true</parameter>
              </node>
            </node>
          </node>
        </node>
      </node>";

        /// <summary>
        /// Wraps the fragment in the Configuration and Logger nodes and overwrites project.xml, so
        /// the file on disk always matches the last call. The sub-configuration tests rely on that
        /// file rather than on the returned node.
        /// </summary>
        private IMalNode Load(string systemContent)
        {
            string path = PathTo("project.xml");
            File.WriteAllText(path, @"<project version=""18.2.0"">
  <node typeName=""DatalogConfiguration"" name=""Configuration"">
    <node typeName=""SystemLoggerArcos15"" name=""Logger"">" + systemContent + @"
    </node>
  </node>
</project>");
            // The first child that is an IMalSystem is the Logger; First throws if the project
            // holds no system at all.
            return (IMalNode)Program.Load(path).ChildMalNodeList.OfType<IMalSystem>().First();
        }

        private string Export(string systemContent)
        {
            var writer = new TestWriter();
            // The Logger extension chooses which nodes belong in the main configuration; the
            // writer formats them into the TestWriter, whose collected text is returned.
            Logger.DoMainConfigExport(new DatalogConfigurationWriter(writer), ((Logger)Load(systemContent).Extension).GetNodesForMainConfig());
            return writer.GetOutput();
        }

        /// <summary>
        /// Every part must occur at or after the end of the previous match, with anything allowed
        /// in between. For example, in "abcabc" the parts "c" and "a" match at 2 and then at 3. On
        /// failure, the message shows the search position, the missing part and the whole text.
        /// </summary>
        private static void AssertInOrder(string text, params string[] parts)
        {
            int position = 0;
            foreach (string part in parts)
            {
                int found = text.IndexOf(part, position, StringComparison.Ordinal);
                Assert.That(found, Is.GreaterThanOrEqualTo(0), "missing after position " + position + ": " + part + "\n" + text);
                position = found + part.Length;
            }
        }

        [Test]
        public void SettingsHoldTheBusesEthernetStationsAndDataTransfer()
        {
            // Adds a second CAN channel with an XCP station and one DAQ list, an internal Ethernet
            // port with LAN transfer, and a data transfer to a file server with one state-info
            // signal.
            string cfg = Export(Can01 + @"
      <node typeName=""ConnectorCan"" name=""CAN 02"">
        <parameter name=""num"" type=""ushort"">2</parameter>
        <parameter name=""BaudRate"" type=""double"">250000</parameter>
        <node typeName=""CanEcuConfiguration"" name=""Database"">
          <node typeName=""CanEcu"" name=""Engine ECU"">
            <node typeName=""CanProtocolXcp"" name=""XCP"">
              <node typeName=""CanDaqListXcp"" name=""DAQ 10ms"">
                <parameter name=""DaqType"" type=""int"">3</parameter>
                <parameter name=""EventNo"" type=""int"">1</parameter>
                <parameter name=""SampleInterval"" type=""double"">0.01</parameter>
                <parameter name=""CanID"" type=""uint"">1794</parameter>
                <node typeName=""XcpChannelCan"" name=""Lambda"" />
              </node>
            </node>
          </node>
        </node>
      </node>
      <node typeName=""ConnectorEthInternal"" name=""ETH 01"">
        <parameter name=""num"" type=""ushort"">1</parameter>
        <parameter name=""lan_transfer"" type=""bool"">true</parameter>
      </node>
      <node typeName=""DataTransfer"" name=""Data transfer"">
        <node typeName=""Targets"" name=""Targets"">
          <node typeName=""DataTransferConnectionLan"" name=""LAN"">
            <node typeName=""FileServerNode"" name=""File servers"">
              <node typeName=""FileServer"" name=""Server 1"">
                <parameter name=""ip"" type=""string"">files.example</parameter>
                <parameter name=""protocol"" type=""byte"">1</parameter>
              </node>
            </node>
          </node>
        </node>
        <node typeName=""DataTransferSettings"" name=""Settings"">
          <parameter name=""sendstateinfo"" type=""bool"">true</parameter>
          <node typeName=""DataTransferSettingsStateInfo"" name=""State info"">
            <node typeName=""DataTransferSettingsStateInfoChannelLink"" name=""EngineTemp"">
              <parameter name=""LinkedChannel"" type=""string"">CAN 01/Database/Vehicle/Free running/EngineData/EngineTemp</parameter>
            </node>
          </node>
        </node>
      </node>");

            // Expected values derived from the project: BaudRate 500000 becomes kbaud=500 and
            // 250000 becomes 250. CanID 1794 is written in hex as dto=0x702. SampleInterval 0.01 s
            // becomes period=10 (ms). The transport layer's chnum=2 comes from the num of the
            // station's channel. Protocol 1 is expected as sftp, and sendstateinfo true as 1. The
            // settings section ends with an empty messaging block right before signals.
            AssertInOrder(cfg, "<settings>\r\n  systemname='Logger'\r\n",
                "  <can>\r\n    <canch>\r\n      num=1\r\n      alias='CAN 01'\r\n", "      kbaud=500\r\n",
                "    <canch>\r\n      num=2\r\n      alias='CAN 02'\r\n", "      kbaud=250\r\n", "  </can>\r\n",
                "  <ethernet>\r\n    <ethernetch>\r\n      num=1\r\n      alias='ETH 01'\r\n",
                "  <signalengines>\r\n    <xcp>\r\n      <station>\r\n        name='Engine ECU'\r\n",
                "        <daqlist>\r\n          name='DAQ 10ms'\r\n", "          dto=0x702\r\n",
                "        <event>\r\n          num=1\r\n          name='DAQ 10ms'\r\n          period=10\r\n",
                "        <transportlayer>\r\n          type=can\r\n          chnum=2\r\n",
                "  <datatransfer>\r\n", "    <lan>\r\n", "      <fileserver>\r\n        ip=files.example\r\n", "        protocol=sftp\r\n",
                "    <settings>\r\n", "      sendstateinfo=1\r\n", "      <stateinfo_customelements>\r\n        <signal>\r\n", "EngineTemp",
                "  </datatransfer>\r\n  <messaging>\r\n  </messaging>\r\n</settings>\r\n<signals>\r\n");
        }

        [Test]
        public void CalctablesOfTheFormulasComeBeforeTheSignals()
        {
            // A formula whose LIN term maps EngineTemp through the points (0;0) and (100;50).
            string cfg = Export(Can01 + @"
      <node typeName=""FormulaModule"" name=""Formulas"">
        <node typeName=""FormulaPacket"" name=""Oil level"">
          <parameter name=""term"" type=""string"">LIN(""EngineTemp"";0;0;100;50)</parameter>
        </node>
      </node>");

            // LIN is expected as a calctable named after the formula packet with suffix
            // _calctable_0, interpolating but not extrapolating, with one tablepoint per point
            // pair. It must sit between settings and signals, and the calc signal's term refers to
            // it by name. Each CAN signal takes its channel, CanID and bit length from the
            // project; EngineTemp's StartBit 16 becomes canbitoffset=16.
            AssertInOrder(cfg, "</settings>\r\n<calcdefines>\r\n  <calctable>\r\n    name='Oil level_calctable_0'\r\n    interpolate=1\r\n    extrapolate=0\r\n",
                "    <tablepoint>\r\n      x=0\r\n      y=0\r\n    </tablepoint>\r\n    <tablepoint>\r\n      x=100\r\n      y=50\r\n    </tablepoint>\r\n  </calctable>\r\n</calcdefines>\r\n<signals>\r\n",
                "  <can>\r\n    name='EngineSpeed'\r\n", "    canch=1\r\n", "    canid=291\r\n", "    canbitlength=16\r\n",
                "  <can>\r\n    name='EngineTemp'\r\n", "    canbitoffset=16\r\n",
                "  <calc>\r\n    name='Oil level'\r\n    term=calctable(\"'Oil level_calctable_0'\",'EngineTemp')\r\n", "</signals>\r\n");
        }

        [Test]
        public void TriggersAreWrittenAsEventsAndAsTriggers()
        {
            string cfg = Export(Can01 + Triggers);

            // Each trigger appears twice, in the same order: first in events with its actions,
            // then in triggers with its condition. The quoted signal name in the term becomes a
            // single-quoted reference, and levels are numbered from 1.
            AssertInOrder(cfg, "</signals>\r\n<events>\r\n  <trigger>\r\n    name='Hot'\r\n    <actions>\r\n",
                "  <trigger>\r\n    name='Speed levels'\r\n", "</events>\r\n<triggers>\r\n",
                "  <trigger>\r\n    name='Hot'\r\n    term='EngineTemp' > 90\r\n",
                "  <leveltrigger>\r\n    name='Speed levels'\r\n", "    <level>\r\n      num=1\r\n      setterm='EngineSpeed' > 3000\r\n",
                "  </leveltrigger>\r\n</triggers>\r\n");
        }

        [Test]
        public void ANotificationWhoseTriggerIsInASubConfigurationKeepsItsOwnTriggerBlock()
        {
            // Marks the Hot trigger as belonging to a sub-configuration by inserting a subconfig
            // parameter into its start tag. A logfile message then refers to Hot as its
            // notification trigger.
            string cfg = Export(Can01 + Triggers.Replace(@"<node typeName=""TriggerStandard"" name=""Hot"">",
                @"<node typeName=""TriggerStandard"" name=""Hot""><parameter name=""subconfig"" type=""string"">engine.cfginclude</parameter>") + @"
      <node typeName=""LogfileMessages"" name=""Logfile messages"">
        <node typeName=""LogfileMessage"" name=""Hot message"">
          <parameter name=""NotificationTrigger"" type=""string"">Hot</parameter>
          <parameter name=""title"" type=""string"">TEXT(""Hot"")</parameter>
          <parameter name=""text"" type=""string"">TEXT(""Engine is hot"")</parameter>
          <parameter name=""textType"" type=""byte"">0</parameter>
        </node>
      </node>");

            // Hot still gets its events block in the main file, now carrying the notification
            // whose text follows it.
            AssertInOrder(cfg, "<events>\r\n", "  <trigger>\r\n    name='Speed levels'\r\n",
                "  <trigger>\r\n    name='Hot'\r\n    <actions>\r\n      <notification>\r\n", "Engine is hot", "</events>\r\n<triggers>\r\n");
            // Hot's condition is absent from the main file's triggers section.
            StringAssert.DoesNotContain("term='EngineTemp' > 90", cfg);
        }

        [Test]
        public void DatasetsHoldTheirFileFormatTimelogAndBusTrace()
        {
            string cfg = Export(Can01 + Dataset);

            // The MDF 4.1 format is expected as an mdf41 datafile. Both the timelog and the trace
            // name it as their datafile, and the trace's bus entry takes its channel from chnum.
            AssertInOrder(cfg, "<datasets>\r\n  <dataset>\r\n    <settings>\r\n      name='Dataset 1'\r\n      alias=ds1\r\n",
                "    <datafiles>\r\n      <mdf41>\r\n        name='MDF'\r\n",
                "    <methods>\r\n      <timelog>\r\n        name='Timelog 1'\r\n        datafile='MDF'\r\n",
                "        <group>\r\n          name='Group'\r\n          sampletype=periodic\r\n          samplerate=10\r\n          <signal>\r\n            name='EngineSpeed'\r\n",
                "      <trace>\r\n        name='Trace 1'\r\n        datafile='MDF'\r\n", "        <bus>\r\n          bustype=can\r\n          chnum=1\r\n",
                "  </dataset>\r\n</datasets>\r\n");

            // a timelog directly below the dataset: an ATFX file of its own, with the dataset's file settings
            cfg = Export(Can01 + Dataset.Replace(@"<node typeName=""Dataset FileFormat MDF4.1"" name=""MDF"">", @"<parameter name=""datafilecreation"" type=""byte"">0</parameter>
          <parameter name=""datafilecreationonlimit"" type=""bool"">true</parameter>
          <parameter name=""datafilesize"" type=""double"">100</parameter>
          <parameter name=""datafiledataformat"" type=""byte"">1</parameter>
          <parameter name=""discardifempty"" type=""bool"">true</parameter>
          <node typeName=""Timelog"" name=""ATFX"">
            <node typeName=""TimelogSignalGroup"" name=""Fast"">
              <node typeName=""TimelogSignalGroupChannelLink"" name=""EngineSpeed"">
                <parameter name=""LinkedChannel"" type=""string"">CAN 01/Database/Vehicle/Free running/EngineData/EngineSpeed</parameter>
              </node>
            </node>
          </node>
          <node typeName=""Dataset FileFormat MDF4.1"" name=""MDF"">"));

            // The timelog directly below the dataset is written under the dataset's name with its
            // own atfx datafile. Creation 0 is expected as ondatasetbegin and data format 1 as
            // double; discardifempty true becomes 1.
            AssertInOrder(cfg, "      <timelog>\r\n        name='Dataset 1'\r\n        datafileformat=atfx\r\n        datafilecreation=ondatasetbegin\r\n",
                "        datafiledataformat=double\r\n        discardifempty=1\r\n        <group>\r\n          name='Fast'\r\n");
        }

        /// <summary>
        /// Fails if the export takes longer than 60 seconds.
        /// </summary>
        [Test, Timeout(60000)]
        public void EveryProjectSettingsOfTheLoggerGoesIntoTheDatasetsMetadata()
        {
            // Two project settings nodes, each with one parameter. The Site value contains
            // XML-escaped angle brackets, so the loaded value is Hall followed by <Site>.
            string settings = @"
      <node typeName=""DatasetProjectSettings"" name=""Plant"">
        <node typeName=""DatasetProjectParameter"" name=""Site"">
          <parameter name=""ParameterKey"" type=""string"">Site</parameter>
          <parameter name=""ParameterValue"" type=""string"">Hall &lt;Site&gt;</parameter>
        </node>
      </node>
      <node typeName=""DatasetProjectSettings"" name=""Team"">
        <node typeName=""DatasetProjectParameter"" name=""Shift"">
          <parameter name=""ParameterKey"" type=""string"">Shift</parameter>
          <parameter name=""ParameterValue"" type=""string"">Night</parameter>
        </node>
      </node>";

            // The dataset is renamed to Run <Site>, a name holding the key of the Site parameter.
            string cfg = Export(Can01 + settings + Dataset.Replace("name=\"Dataset 1\"", "name=\"Run &lt;Site&gt;\""));

            // The <Site> part of the dataset name is expected to be replaced by the parameter's
            // value. The metadata lists the keys of both settings nodes, Site before Shift.
            AssertInOrder(cfg, "name='Run Hall ", "<metadata>", "key='Site'", "key='Shift'", "</metadata>");
        }

        [Test]
        public void DisplaysComeLastWithTheirSignals()
        {
            string cfg = Export(Can01 + @"
      <node typeName=""Displays"" name=""Displays"">
        <node typeName=""Display LANTAVIO"" name=""Display 1"">
          <node typeName=""Display LANTAVIO Page"" name=""Page 1"">
            <node typeName=""Display LANTAVIO Channel"" name=""EngineSpeed"">
              <parameter name=""LinkedChannel"" type=""string"">CAN 01/Database/Vehicle/Free running/EngineData/EngineSpeed</parameter>
            </node>
          </node>
        </node>
      </node>");

            // The displays section comes after signals, and defaultlanguage appears earlier in the
            // file. Each display lists its linked channels as signals by their own name.
            AssertInOrder(cfg, "  defaultlanguage=", "</signals>\r\n<displays>\r\n  <display>\r\n    name='Display 1'\r\n",
                "    <signal>\r\n      name='EngineSpeed'\r\n    </signal>\r\n  </display>\r\n</displays>\r\n");
            // Nothing may follow the displays section.
            Assert.That(cfg.EndsWith("</displays>\r\n"), Is.True);
        }

        [Test]
        public void SubConfigurationTakesTheChosenNodesAndRefersToTheMainByAlias()
        {
            // Only called for its side effect of writing project.xml. The host command then gets a
            // configuration loaded afresh from that file.
            Load(Can01 + Dataset);
            var configuration = Program.Load(PathTo("project.xml"));
            string include = PathTo("trace.cfginclude");
            string main = PathTo("datalog.cfg");

            // Arguments: the include file to write, the path of the node moved into it, then a
            // main export to datalog.cfg in the same run.
            Assert.That(Program.Run(configuration, new[] { "subconfig", include, "Logger/Datasets/Dataset 1/MDF/Trace 1", "export", main }), Is.EqualTo(0));

            string includeText = File.ReadAllText(include);
            // The include refers to the main configuration's dataset by its alias ds1 and to the
            // bus by channel alias, so it carries no settings section of its own.
            AssertInOrder(includeText, "<dataset_extensions>\r\n  <dataset_extension>\r\n    dataset_alias='ds1'\r\n",
                "      <trace>\r\n        name='Trace 1'\r\n", "          bustype=can\r\n          chalias='CAN 01'\r\n", "</dataset_extensions>\r\n");
            StringAssert.DoesNotContain("<settings>", includeText);
            string mainText = File.ReadAllText(main);
            // The main file keeps the dataset's timelog but no longer contains the trace that went
            // into the sub-configuration.
            StringAssert.Contains("<timelog>", mainText);
            StringAssert.DoesNotContain("<trace>", mainText);
        }

        [Test]
        public void SubConfigurationContainerPacksTheIncludeWithTheToolConfiguration()
        {
            Load(Can01 + Dataset);
            string project = PathTo("project.xml"), include = PathTo("trace.cfginclude");
            string container = PathTo("trace.ccmi"), main = PathTo("datalog.cfg");

            // The first run writes the plain include file. The second run writes the container for
            // the same node from a freshly loaded project, so both outputs can be compared.
            Assert.That(Program.Run(Program.Load(project), new[] { "subconfig", include, "Logger/Datasets/Dataset 1/MDF/Trace 1" }), Is.EqualTo(0));
            Assert.That(Program.Run(Program.Load(project), new[] { "subconfig", container, "Logger/Datasets/Dataset 1/MDF/Trace 1", "export", main }), Is.EqualTo(0));

            var entries = ReadTarGz(container);
            Assert.That(entries.Keys, Is.EquivalentTo(new[] { "structure.xml", "deviceconf/datalog/trace.cfginclude", "toolconf/trace.isz" }));
            // Whitespace between tags is removed before comparing, so only the order of elements
            // counts. The include is listed as a device configuration of subtype CFGINCLUDE,
            // paired with its tool configuration file.
            StringAssert.Contains("<devconf_file><filename>trace.cfginclude</filename><type>datalog</type><subtype>CFGINCLUDE</subtype><toolconf_file><filename>trace.isz</filename><type>IPEMOTIONSUBCONFIG</type>",
                System.Text.RegularExpressions.Regex.Replace(entries["structure.xml"], @">\s+<", "><"));
            // The include inside the container must match the separately written include byte for
            // byte as text.
            Assert.That(entries["deviceconf/datalog/trace.cfginclude"], Is.EqualTo(File.ReadAllText(include)));
            // The tool configuration holds the project XML of the chosen node.
            StringAssert.Contains("<node typeName=\"BusTrace\" name=\"Trace 1\"", entries["toolconf/trace.isz"]);
            StringAssert.DoesNotContain("<trace>", File.ReadAllText(main));
        }

        [Test]
        public void ContainerUnpacksToTheFilesItsStructureLists()
        {
            string database = PathTo("vehicle.dbc");
            File.WriteAllText(database, "VERSION \"\"\r\n");
            string certificate = PathTo("ecu.pem");
            File.WriteAllText(certificate, "certificate");
            // Inserts an ExternalFiles node with the database file before the channel's ECU
            // configuration. It also adds a certificate whose password is stored with encryption
            // mode 0.
            var system = Load(Can01.Replace(@"<node typeName=""CanEcuConfiguration"" name=""Database"">", $@"<node typeName=""ExternalFiles"" name=""Files"">
          <node typeName=""ExternalFileCANdb"" name=""vehicle.dbc""><parameter name=""fileLocation"" type=""string"">{database}</parameter></node>
        </node>
        <node typeName=""CanEcuConfiguration"" name=""Database"">") + $@"
      <node typeName=""SecOCCertificates"" name=""Certificates"">
        <node typeName=""SecOCCertificate"" name=""ECU"">
          <parameter name=""filename"" type=""string"">{certificate}</parameter>
          <parameter name=""password"" type=""string"">secret</parameter>
          <parameter name=""encryptionMode"" type=""int"">0</parameter>
        </node>
      </node>");
            string container = PathTo("datalog.ccmc");
            string current = Environment.CurrentDirectory;
            // The current directory is switched away from the test folder during the export and
            // restored in finally, even when the assertion throws.
            Environment.CurrentDirectory = Path.GetTempPath();
            try
            {
                // ExportContainer returns its messages as a string; empty means the container was
                // written without complaints.
                Assert.That(((Logger)system.Extension).ExportContainer(container), Is.Empty);
            }
            finally
            {
                Environment.CurrentDirectory = current;
            }

            var entries = ReadTarGz(container);
            // Besides the device and tool configuration, the container carries the CAN database
            // and the certificate together with its password in a separate text file.
            Assert.That(entries.Keys, Is.EquivalentTo(new[] { "structure.xml", "deviceconf/datalog/datalog.cfg", "toolconf/datalog.isf",
                "descriptionfiles/vehicle.dbc", "certificates/ecu.pem", "certificates/ecu.pw.txt" }));
            // The database is described as CANDB from CAN channel 1 and listed before the device
            // configuration entry.
            AssertInOrder(System.Text.RegularExpressions.Regex.Replace(entries["structure.xml"], @">\s+<", "><"), "<ccmc_structure_file>", "<desc_file><filename>vehicle.dbc</filename><dbtype>CANDB</dbtype><source><type>CAN</type><num>1</num>",
                "<devconf_file><filename>datalog.cfg</filename><type>datalog</type><subtype>CFG</subtype><toolconf_file><filename>datalog.isf</filename><type>IPEMOTION</type>");
            StringAssert.StartsWith("<settings>\r\n  systemname='Logger'\r\n", entries["deviceconf/datalog/datalog.cfg"]);
            // The password file holds the password followed by a single newline.
            Assert.That(entries["certificates/ecu.pw.txt"], Is.EqualTo("secret\n"));
        }

        [Test]
        public void NoContainerIsWrittenWithACertificateThatCannotBeEncrypted()
        {
            string certificate = PathTo("ecu.pem");
            File.WriteAllText(certificate, "certificate");
            File.WriteAllText(PathTo("key.asc"), "key");
            // Encryption mode 2 with a custom key file, unlike the mode 0 certificate of the
            // previous test.
            var system = Load(Can01 + $@"
      <node typeName=""SecOCCertificates"" name=""Certificates"">
        <node typeName=""SecOCCertificate"" name=""ECU"">
          <parameter name=""filename"" type=""string"">{certificate}</parameter>
          <parameter name=""password"" type=""string"">secret</parameter>
          <parameter name=""encryptionMode"" type=""int"">2</parameter>
          <parameter name=""customKeyFile"" type=""string"">{PathTo("key.asc")}</parameter>
        </node>
      </node>");
            string path = Environment.GetEnvironmentVariable("PATH");
            // PATH is restored in finally so later tests see the normal search path again.
            Environment.SetEnvironmentVariable("PATH", TestDirectory); // gpg is not found
            try
            {
                // The returned messages name the certificate that could not be exported.
                StringAssert.Contains("'ecu.pem' was not exported", ((Logger)system.Extension).ExportContainer(PathTo("datalog.ccmc")));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }

            // A failed certificate leaves no container file behind at all.
            Assert.That(File.Exists(PathTo("datalog.ccmc")), Is.False);
        }

        /// <summary>
        /// Reads every entry of a gzip-compressed tar into memory as UTF-8 text keyed by entry
        /// name; Dictionary.Add throws if a name repeats.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, string> ReadTarGz(string file)
        {
            var entries = new System.Collections.Generic.Dictionary<string, string>();
            using (var tar = new ICSharpCode.SharpZipLib.Tar.TarInputStream(new ICSharpCode.SharpZipLib.GZip.GZipInputStream(File.OpenRead(file)), Encoding.UTF8))
            {
                for (var entry = tar.GetNextEntry(); entry != null; entry = tar.GetNextEntry())
                {
                    var content = new MemoryStream();
                    tar.CopyEntryContents(content);
                    entries.Add(entry.Name, Encoding.UTF8.GetString(content.ToArray()));
                }
            }
            return entries;
        }
    }
}
