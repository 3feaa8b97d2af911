using System;
using System.IO;
using System.Linq;
using System.Threading;
using EldeLio.Example;
using NUnit.Framework;

namespace EldeLio.Tests.Dialogs
{
    public class MailConnectionSelectionTests
    {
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
            Assert.That(Environment.GetEnvironmentVariable("DISPLAY"), Is.Not.Null.And.Not.Empty,
                "Windows Forms needs a display: run the tests under xvfb-run -a (as .ci/run does)");
            string directory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            try
            {
                File.WriteAllText(Path.Combine(directory, "project.xml"), Project);
                var configuration = Program.Load(Path.Combine(directory, "project.xml"));
                string cfg = Path.Combine(directory, "datalog.cfg");
                int result = 0;
                string[] offered = PoolSelectionUser.Choose("LAN 2",
                    () => result = Program.Run(configuration, new[] { "show", "Logger/Mails", "ShowMailConnectionSelection", "export", cfg }));

                Assert.That(result, Is.EqualTo(0));
                Assert.That(offered, Is.EqualTo(new[] { "Modem", "LAN 2" }));
                Assert.That(configuration.ChildMalNodeList[0].ChildMalNodeList.Single(x => x.Name == "Mails").GetParameter("connectorName"), Is.EqualTo("LAN 2"));
                StringAssert.Contains("        connection_type=lan\r\n        chnum=2\r\n", File.ReadAllText(cfg));
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }
    }
}
