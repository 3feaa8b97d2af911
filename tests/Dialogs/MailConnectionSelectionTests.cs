using System.Linq;
using System.Threading;
using CALVETIX.IPEmotion.Host;
using NUnit.Framework;

namespace EldeLio.Tests.Dialogs
{
    public class MailConnectionSelectionTests : DirectoryTests
    {
        /// <summary>
        /// The mail node starts with no connectorName. Both connectors should be offered, and LAN
        /// 2's num of 2 should reach the export.
        /// </summary>
        private const string Project = @"<project version=""18.2.0"">
  <node typeName=""DatalogConfiguration"" name=""Configuration"">
    <node typeName=""SystemLoggerArcos15"" name=""Logger"">
      <node typeName=""ConnectorPpp"" name=""Modem"" />
      <node typeName=""ConnectorEthManual"" name=""LAN 2""><parameter name=""num"" type=""ushort"">2</parameter></node>
      <node typeName=""Mails"" name=""Mails""><parameter name=""address"" type=""string"">smtp.example.org</parameter></node>
    </node>
  </node>
</project>";

        /// <summary>
        /// The mail node's connection button: the dialog offers the PPP and manual Ethernet connectors, the user picks one
        /// and presses OK, and the choice is the mail node's connector in the node and in the export's SMTP settings.
        /// </summary>
        [Test, Apartment(ApartmentState.STA)]
        public void ChosenConnectorBecomesTheMailConnection()
        {
            // "LAN 2" is the entry the simulated user selects. The path starts below the
            // configuration, at the logger's name.
            string[] offered = PoolSelectionUser.Show(TestDirectory, Project, "LAN 2", "Logger/Mails", "ShowMailConnectionSelection", out MalConfiguration configuration, out string cfg);

            Assert.That(offered, Is.EqualTo(new[] { "Modem", "LAN 2" }));
            Assert.That(configuration.ChildMalNodeList[0].ChildMalNodeList.Single(x => x.Name == "Mails").GetParameter("connectorName"), Is.EqualTo("LAN 2"));
            // The export names the connection by type and channel number: num 2 becomes chnum=2,
            // in CRLF lines indented by eight spaces.
            StringAssert.Contains("        connection_type=lan\r\n        chnum=2\r\n", cfg);
        }
    }
}
