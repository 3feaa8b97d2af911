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
      </node>
    </node>
  </node>
</project>");
            var messages = Find(Program.Load(path), "Logfile messages").ChildMalNodeList;

            Assert.That(messages[0].ReadParameterValue("text", null), Is.EqualTo(@"TEXT(""Speed is "") + SIGNAL_VALUE(""Speed"") + TEXT("" km/h"")"));
            Assert.That(messages[1].ReadParameterValue("text", null), Is.EqualTo(@"SIGNAL_VALUE(""Speed"")SIGNAL_VALUE(""Speed"")"));
            Assert.That(((MalNode)messages[1]).StatusMessages.Single().Text, Does.StartWith("The notification text could not be converted"));
        }
    }
}
