/*
 * Loads projects that are marked as written by older host versions and checks what the plug-in
 * converts on load. One test checks that notification texts holding SIGNAL_VALUE calls are
 * rewritten into script expressions, and that texts which cannot be converted are kept and flagged
 * with a status message. The other checks that an audio device's LED nodes come back in their
 * original order. A recursive name search finds the node under test anywhere in the loaded tree.
 */
using System.IO;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Host;
using EldeLio.Example;
using NUnit.Framework;

namespace EldeLio.Tests.Converters
{
    public class NotificationPatchTests : DirectoryTests
    {
        /// <summary>
        /// Depth first and in child order: the node itself wins, otherwise the first child subtree
        /// that holds the name; null when none does.
        /// </summary>
        private static IMalNode Find(IMalNode node, string name)
        {
            return node.Name == name ? node : node.ChildMalNodeList.Select(x => Find(x, name)).FirstOrDefault(x => x != null);
        }

        // A project of host 16.10.0: on load, PatchAfterLoad turns the old notification texts into script expressions.
        [Test]
        public void LoadOfAnOldProjectPatchesNotificationTexts()
        {
            string path = PathTo("project.xml");
            File.WriteAllText(path, @"<project version=""16.10.0"">
  <node typeName=""DatalogConfiguration"" name=""Configuration"">
    <node typeName=""SystemLoggerArcos15"" name=""Logger 1"">
      <node typeName=""LogfileMessages"" name=""Logfile messages"">
        <node typeName=""LogfileMessage"" name=""Good""><parameter name=""text"" type=""string"">Speed is SIGNAL_VALUE(""Speed"") km/h</parameter></node>
        <node typeName=""LogfileMessage"" name=""Bad""><parameter name=""text"" type=""string"">SIGNAL_VALUE(""Speed"")SIGNAL_VALUE(""Speed"")</parameter></node>
        <node typeName=""LogfileMessage"" name=""Open""><parameter name=""text"" type=""string"">Speed SIGNAL_VALUE(""Speed""</parameter></node>
      </node>
    </node>
  </node>
</project>");
            var messages = Find(Program.Load(path), "Logfile messages").ChildMalNodeList;

            // "Speed is SIGNAL_VALUE(...) km/h" splits into the literal before the call, the call,
            // and the literal after it, each literal wrapped in TEXT and joined with +.
            Assert.That(messages[0].ReadParameterValue("text", null), Is.EqualTo(@"TEXT(""Speed is "") + SIGNAL_VALUE(""Speed"") + TEXT("" km/h"")"));
            // Two calls with no text between them are left exactly as they were.
            Assert.That(messages[1].ReadParameterValue("text", null), Is.EqualTo(@"SIGNAL_VALUE(""Speed"")SIGNAL_VALUE(""Speed"")"));
            // The unconverted text gets exactly one status message on its node, whose text starts
            // with the conversion notice.
            Assert.That(((MalNode)messages[1]).StatusMessages.Single().Text, Does.StartWith("The notification text could not be converted"));
            // A call missing its closing parenthesis is also kept as written and flagged in the
            // same way.
            Assert.That(messages[2].ReadParameterValue("text", null), Is.EqualTo(@"Speed SIGNAL_VALUE(""Speed"""));
            Assert.That(((MalNode)messages[2]).StatusMessages.Single().Text, Does.StartWith("The notification text could not be converted"));
        }

        // A project of host 15: on load, the LEDs of an audio device are made again, AudioInLed1 to AudioInLed<n> in their order.
        [Test]
        public void LoadOfAVersion15ProjectMakesTheLedsAgain()
        {
            string path = PathTo("project.xml");
            File.WriteAllText(path, @"<project version=""15.0.0"">
  <node typeName=""DatalogConfiguration"" name=""Configuration"">
    <node typeName=""SystemLoggerArcos15"" name=""Logger 1"">
      <node typeName=""AudioInConnector"" name=""Audio"">
        <node typeName=""AudioIn VoCAN Device"" name=""VoCAN"">
          <node typeName=""AudioIn VoCAN Leds"" name=""Leds""><node typeName=""AudioInLed1"" name=""Red"" /><node typeName=""AudioInLed2"" name=""Green"" /></node>
        </node>
      </node>
    </node>
  </node>
</project>");

            // The LED type names come back as AudioInLed1 and AudioInLed2 in the order they were
            // listed.
            Assert.That(Find(Program.Load(path), "Leds").ChildMalNodeList.Select(x => x.TypeName), Is.EqualTo(new[] { "AudioInLed1", "AudioInLed2" }));
        }
    }
}
