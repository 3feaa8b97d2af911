/*
 * Checks script syntax checking and export through the example host. Load writes a project with a
 * formula module, optionally holding a calculated signal Speed, an empty Datasets node and one
 * script. Script digs that script node out of the logger. Tests run the CheckConfiguration hook,
 * call PerformSyntaxCheck with a text and compare its "line: message" results, and export the
 * configuration to look for the script body in the written datalog.cfg.
 */
using System.IO;
using System.Linq;
using System.Security;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Host;
using EldeLio.Example;
using NUnit.Framework;

namespace EldeLio.Tests.Native
{
    public class ScriptSyntaxCheckTests : DirectoryTests
    {
        /// <summary>A project with a script of the given text (and a calculated signal "Speed"), loaded by the example host.</summary>
        private MalConfiguration Load(string scriptText, bool withSpeed = true)
        {
            // Speed can be left out so a script that defines all its own names is checked without
            // any project signal.
            string speed = withSpeed ? @"<node typeName=""FormulaPacket"" name=""Speed""><parameter name=""term"" type=""string"">1</parameter></node>" : string.Empty;
            string path = PathTo("project.xml");
            // The script text is XML-escaped before insertion, so characters such as <, & and
            // quotes in scripts do not break the project file.
            File.WriteAllText(path, $@"<project version=""18.2.0"">
  <node typeName=""DatalogConfiguration"" name=""Configuration"">
    <node typeName=""SystemLoggerArcos15"" name=""Logger 1"">
      <node typeName=""FormulaModule"" name=""Formulas"">{speed}</node>
      <node typeName=""Datasets"" name=""Datasets"" />
      <node typeName=""Scripts"" name=""Scripts"">
        <node typeName=""Script"" name=""Script 1""><parameter name=""ScriptText"" type=""string"">{SecurityElement.Escape(scriptText)}</parameter></node>
      </node>
    </node>
  </node>
</project>");
            return Program.Load(path);
        }

        private static MalScript Script(MalConfiguration configuration)
        {
            // Goes from the logger to its Scripts node and takes the first script.
            return (MalScript)configuration.ChildMalNodeList[0].ChildMalNodeList.Single(x => x.Name == "Scripts").ChildMalNodeList[0];
        }

        [Test]
        public void ScriptWithASyntaxErrorIsReportedWithItsLine()
        {
            var script = Script(Load("int a = 1;\nON EVENT tick CYCLE (100) {\n  a = a + ;\n}\n"));

            // A syntax error yields Warning, not Error, with only a general status message. The
            // detailed position comes from PerformSyntaxCheck.
            Assert.That(MalPlugIn.CallHook(script, "CheckConfiguration"), Is.EqualTo(ConfigurationState.Warning));
            Assert.That(script.StatusMessages.Select(x => x.Text), Has.Member("The script contains syntax errors."));
            var results = script.PerformSyntaxCheck(script.ScriptText);
            // Line numbers count from 1, so the faulty third line is reported as 3.
            Assert.That(results.Select(x => x.Line + ": " + x.Message), Is.EqualTo(new[] { "3: expression expected, found ';'" }));
        }

        [Test]
        public void NamesThatNeitherTheProjectNorTheScriptDefineAreReported()
        {
            // The stored script is empty. PerformSyntaxCheck is given its text as an argument, so
            // the check uses that text, not ScriptText.
            var script = Script(Load(string.Empty));

            var results = script.PerformSyntaxCheck("SIGNAL 'Double' (100, 'Speed' * 2);\nON EVENT e TRIGGER ('Nowhere') { print('Double'); }\n");

            Assert.That(results.Select(x => x.Line + ": " + x.Message), Is.EqualTo(new[] { "2: unknown name 'Nowhere'" }));
        }

        [Test]
        public void CleanScriptIsCheckedAndExported()
        {
            const string text = "double limit = 3.5;\nSIGNAL 'Double' (\"km/h\", 100, limit * 2);\nON EVENT tick CYCLE (100) { if ('Double' > limit) print(\"fast\"); }";
            var configuration = Load(text, false);
            var script = Script(configuration);
            string cfg = PathTo("datalog.cfg");

            Assert.That(MalPlugIn.CallHook(script, "CheckConfiguration"), Is.EqualTo(ConfigurationState.Ok));
            // The declared SIGNAL appears as a channel below a ScriptSignals child, with its name
            // and the unit given as its string argument.
            var signal = (IMalChannel)script.ChildMalNodeList.Single(x => x.TypeName == "ScriptSignals").ChildMalNodeList.Single();
            Assert.That(new[] { signal.Name, signal.PhysicalUnit }, Is.EqualTo(new[] { "Double", "km/h" }));
            // Run takes command-line style arguments, and "export" with a path returns 0 on
            // success.
            Assert.That(Program.Run(configuration, new[] { "export", cfg }), Is.EqualTo(0));
            // The body follows a "    <scriptbody>" line ending in CRLF, and the text appears
            // verbatim, its own \n line endings included.
            StringAssert.Contains("    <scriptbody>\r\n" + text, File.ReadAllText(cfg));
        }
    }
}
