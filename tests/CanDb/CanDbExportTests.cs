/*
 * Loads a project with one CAN FD connector that holds a manual message list and a database
 * message list, then runs the plug-in's CANdb export hook on that connector and checks both the
 * returned report and the written DBC file. The project is written into the test's own folder,
 * loaded by the example host, and the connector is reached by walking single children. The DBC
 * text is read back as code page 1252 and searched for its message, signal, frame-format attribute
 * and value-table lines.
 */
using System.IO;
using System.Linq;
using System.Text;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Host;
using EldeLio.Example;
using NUnit.Framework;

namespace EldeLio.Tests.CanDb
{
    /// <summary>
    /// Each test gets a fresh folder from the base class, so the project and the DBC file never
    /// collide with other tests.
    /// </summary>
    public class CanDbExportTests : DirectoryTests
    {
        /// <summary>
        /// Two sources of messages on one connector: "Engine" is a manual message with explicit
        /// length, min, max and unit, and "Gearbox" is a database message without a Length
        /// parameter and with a verbal table on its signal.
        /// </summary>
        private const string Project = @"<project version=""18.2.0"">
  <node typeName=""DatalogConfiguration"" name=""Configuration"">
    <node typeName=""SystemLoggerArcos15"" name=""Logger 1"">
      <node typeName=""ConnectorCanFd"" name=""CAN1"">
        <parameter name=""UseFd"" type=""bool"">true</parameter>
        <node typeName=""ManualProtocolFreerunning"" name=""Manual"">
          <node typeName=""ManualMessageListCanDb"" name=""Messages"">
            <node typeName=""ManualMessageCanDb"" name=""Engine"">
              <parameter name=""CanID"" type=""uint"">256</parameter>
              <parameter name=""Length"" type=""ushort"">16</parameter>
              <node typeName=""ManualSignalCanDb"" name=""Oil temp"">
                <parameter name=""DataType"" type=""int"">2</parameter>
                <parameter name=""StartBit"" type=""int"">16</parameter>
                <parameter name=""BitCount"" type=""int"">8</parameter>
                <parameter name=""ScalingOffset"" type=""double"">-40</parameter>
                <parameter name=""PhysicalMin"" type=""double"">-40</parameter>
                <parameter name=""PhysicalMax"" type=""double"">215</parameter>
                <parameter name=""PhysicalUnit"" type=""string"">degC</parameter>
              </node>
              <node typeName=""ManualSignalCanDb"" name=""Torque"">
                <parameter name=""DataType"" type=""int"">7</parameter>
                <parameter name=""StartBit"" type=""int"">71</parameter>
                <parameter name=""BitCount"" type=""int"">32</parameter>
                <parameter name=""ByteOrder"" type=""int"">1</parameter>
                <parameter name=""ScalingFactor"" type=""double"">0.1</parameter>
              </node>
            </node>
          </node>
        </node>
        <node typeName=""CanProtocolFreerunning"" name=""Database"">
          <node typeName=""MessageListCanDb"" name=""Messages"">
            <node typeName=""MessageCanDb"" name=""Gearbox"">
              <parameter name=""CanID"" type=""uint"">2147488000</parameter>
              <node typeName=""SignalCanDb"" name=""Gear"" transformation=""VerbalTable"">
                <parameter name=""DataType"" type=""int"">2</parameter>
                <parameter name=""BitCount"" type=""int"">4</parameter>
                <verbal min=""0"" max=""0"" text=""Neutral"" />
                <verbal min=""1"" max=""1"" text=""First"" />
              </node>
            </node>
          </node>
        </node>
      </node>
    </node>
  </node>
</project>";

        [Test]
        public void ConnectorExportsItsMessagesAsDbcAndReportsAdaptedNames()
        {
            // The project has to be on disk because the example host loads it from a path.
            string path = PathTo("project.xml");
            File.WriteAllText(path, Project);
            var configuration = Program.Load(path);
            // Each Single throws unless the level has exactly one child, so the configuration must
            // hold just "Logger 1" and the logger just "CAN1".
            IMalNode connector = configuration.ChildMalNodeList.Single().ChildMalNodeList.Single();
            string dbc = PathTo("CAN1.dbc");

            // The hook receives the connector node and the target path, and its return value is
            // the report text, so the cast assumes the hook returns a string.
            var text = (string)MalPlugIn.CallHook(connector, "ExportToCanDb", dbc);

            // Only "Oil temp" is reported because it is the one name with a space; the space
            // becomes an underscore, and "Torque", "Engine" and "Gearbox" pass unchanged.
            Assert.That(text, Is.EqualTo("Name \"Oil temp\" adapted to CANdb conform name \"Oil_temp\"."));
            // The file is read as code page 1252 so that it is decoded in the same single-byte
            // form the assertions expect.
            string content = File.ReadAllText(dbc, Encoding.GetEncoding(1252));
            // Expected lines in DBC notation: "Engine" keeps its Length of 16 while "Gearbox" has
            // none and shows 8; the oil signal carries offset -40, range [-40|215] and unit degC;
            // "Torque" shows @0- with factor 0.1; every signal without a range gets [0|0].
            StringAssert.Contains("BO_ 256 Engine: 16 CAN1\r\n" +
                " SG_ Oil_temp : 16|8@1+ (1,-40) [-40|215] \"degC\" M_LOG\r\n" +
                " SG_ Torque : 71|32@0- (0.1,0) [0|0] \"\" M_LOG\r\n" +
                "BO_ 2147488000 Gearbox: 8 CAN1\r\n" +
                " SG_ Gear : 0|4@1+ (1,0) [0|0] \"\" M_LOG\r\n", content);
            // The frame-format attribute is written for each message, once per CAN ID, and the two
            // IDs get different values.
            StringAssert.Contains("BA_ \"VFrameFormat\" BO_ 256 14;\r\nBA_ \"VFrameFormat\" BO_ 2147488000 1;\r\n", content);
            // The verbal table becomes one VAL_ line for the Gearbox ID, with the higher value 1
            // listed before 0.
            StringAssert.Contains("VAL_ 2147488000 Gear 1 \"First\" 0 \"Neutral\";", content);
        }
    }
}
