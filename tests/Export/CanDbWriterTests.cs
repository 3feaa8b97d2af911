/*
 * Builds one small CAN network model and writes it with both the DBC writer and the XML writer,
 * checking the text each produces.
 */
using System.IO;
using System.Text;
using System.Xml.Linq;
using CALVETIX.Export.CanDB;
using NUnit.Framework;

namespace EldeLio.Tests.Export
{
    public class CanDbWriterTests
    {
        /// <summary>
        /// One node "Motor" sends message 0x123 (291 decimal) with two signals. State is 8 bits at
        /// bit 0, mapped by a value table to Off/On and given a start-value attribute. Speed is 16
        /// bits at bit 8, scaled by 0.5.
        /// </summary>
        private static CanDB CreateModel()
        {
            var canDb = new CanDB("Vehicle", 250000);
            var message = new CanMessage(0x123, "Engine Data", 8, 10.0) { Comment = "engine values" };
            var vTab = new VTabScaling(DataType.UInt8, new FactorOffsetScaling());
            vTab.AddRawRange(0, 0, "Off");
            vTab.AddRawRange(1, 1, "On");
            var state = new CanDBSignal("State", "engine state", "", 0x123, ByteOrder.INTEL, new Range { Min = 0, Max = 1 },
                new DataFormat(0, DataType.UInt8, 8, false), vTab: vTab);
            state.AddAttribute(new CanDbAttribute("GenSigStartValue", 1));
            message.AddSignal(state);
            message.AddSignal(new CanDBSignal("Speed", "", "rpm", 0x123, ByteOrder.INTEL, new Range { Min = 0, Max = 8000 },
                new DataFormat(8, DataType.UInt16, 16, false), new FactorOffsetScaling(0.5, 0)));
            canDb.AddNode("Motor", new[] { message });
            return canDb;
        }

        [Test]
        public void WritesDbcWithNodeMessageSignalsValueTableAndAdaptedNames()
        {
            var stream = new MemoryStream();
            string[] adapted;
            using (var writer = new CanDBWriter(stream))
            {
                // The adapted names are read inside the using block, before the writer is
                // disposed.
                writer.Write(CreateModel(), true);
                adapted = writer.AdaptedNameMessageList.ToArray();
            }
            // The bytes are read back as code page 1252 text.
            string dbc = Encoding.GetEncoding(1252).GetString(stream.ToArray());

            StringAssert.Contains("BU_: Vehicle Motor", dbc);
            // The ID appears in decimal, and the space in "Engine Data" is replaced by an
            // underscore, which the adapted-name list records.
            StringAssert.Contains("BO_ 291 Engine_Data: 8 Motor", dbc);
            StringAssert.Contains(" SG_ State : 0|8@1+ (1,0) [0|1] \"\" Vehicle", dbc);
            StringAssert.Contains(" SG_ Speed : 8|16@1+ (0.5,0) [0|8000] \"rpm\" Vehicle", dbc);
            StringAssert.Contains("CM_ SG_ 291 State \"engine state\";", dbc);
            // Values are listed highest first, although they were added 0 then 1.
            StringAssert.Contains("VAL_ 291 State 1 \"On\" 0 \"Off\"", dbc);
            StringAssert.Contains("BA_ \"GenMsgCycleTime\" BO_ 291 100;", dbc);
            StringAssert.Contains("BA_ \"Baudrate\" 250000;", dbc);
            Assert.That(adapted, Is.EqualTo(new[] { "Name \"Engine Data\" adapted to CANdb conform name \"Engine_Data\"." }));
        }

        [Test]
        public void WritesTheSameModelAsXmlCanDb()
        {
            var stream = new MemoryStream();
            XMLCanDbWriter.Write(stream, CreateModel());
            // Writing leaves the stream at its end, so it is rewound before XDocument.Load reads
            // it.
            stream.Position = 0;
            var network = XDocument.Load(stream).Root;

            Assert.That(network.Name.LocalName, Is.EqualTo("Network"));
            Assert.That(network.Element("Name").Value, Is.EqualTo("Vehicle"));
            // The XML checks are looser: each name and value only has to turn up somewhere.
            StringAssert.Contains("250000", network.Element("Attribute").ToString());
            var xml = network.ToString();
            StringAssert.Contains("Motor", xml);
            StringAssert.Contains("Engine Data", xml);
            StringAssert.Contains("Speed", xml);
            StringAssert.Contains("Off", xml);
            StringAssert.Contains("GenSigStartValue", xml);
        }
    }
}
