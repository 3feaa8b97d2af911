/*
 * Drives a script node's file import and export through the example host's "file" command, which
 * names a node path, a file action and a file. One test imports a Latin-1 script, tries a missing
 * file and exports again, checking that the bytes survive the round trip. The other exports one
 * script's exchange XML, renames that script and imports the XML into a second script while a
 * timer answers the overwrite question, then checks that name, comment and text moved over. Each
 * test loads its own fresh copy of the project.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CALVETIX.IPEmotion.Host;
using EldeLio.Example;
using NUnit.Framework;

namespace EldeLio.Tests.Configuration
{
    /// <summary>The host's file import and export on a script node, through the example's file action.</summary>
    public class NodeFileTests : DirectoryTests
    {
        /// <summary>
        /// "Limit" has a name, a comment and script text to carry over; "Copy" is empty and
        /// receives the imports.
        /// </summary>
        private const string Project = @"<project version=""18.2.0"">
  <node typeName=""DatalogConfiguration"" name=""Configuration"">
    <node typeName=""SystemLoggerArcos15"" name=""Logger"">
      <node typeName=""FormulaModule"" name=""Formulas""><node typeName=""FormulaPacket"" name=""Speed""><parameter name=""term"" type=""string"">1</parameter></node></node>
      <node typeName=""Datasets"" name=""Datasets"" />
      <node typeName=""Scripts"" name=""Scripts"">
        <node typeName=""Script"" name=""Limit"" comment=""Warns when too fast""><parameter name=""ScriptText"" type=""string"">SIGNAL 'Double' (100, 'Speed' * 2);</parameter></node>
        <node typeName=""Script"" name=""Copy"" />
      </node>
    </node>
  </node>
</project>";

        /// <summary>
        /// Writes the fixed project into the test folder and loads it, so each test starts from the
        /// unmodified project.
        /// </summary>
        private MalConfiguration Load()
        {
            File.WriteAllText(PathTo("project.xml"), Project);
            return Program.Load(PathTo("project.xml"));
        }

        private static MalScript Script(MalConfiguration configuration, string name)
        {
            // Looks up the script by name below the logger's "Scripts" node; Single throws if the
            // name is missing or duplicated, and the cast fails for a node that is not a script.
            return (MalScript)configuration.ChildMalNodeList[0].ChildMalNodeList.Single(x => x.Name == "Scripts").ChildMalNodeList.Single(x => x.Name == name);
        }

        [Test]
        public void ScriptFileIsImportedAndExportedAsLatin1()
        {
            var configuration = Load();
            string file = PathTo("script.txt"), exported = PathTo("exported.txt");
            // ISO-8859-1 turns each of ü and ß into a single byte, so the later byte comparison
            // shows that import and export both use that encoding.
            byte[] bytes = Encoding.GetEncoding("ISO-8859-1").GetBytes("// Grüße\nSIGNAL 'Half' (100, 'Speed' / 2);\n");
            File.WriteAllBytes(file, bytes);

            // The three actions run in one call: the import of a missing file must not make Run
            // fail, and it must leave the text from the first import in place.
            Assert.That(Program.Run(configuration, new[] { "file", "Logger/Scripts/Copy", "ImportDatalogScript", file,
                "file", "Logger/Scripts/Copy", "ImportDatalogScript", PathTo("missing.txt"),
                "file", "Logger/Scripts/Copy", "ExportDatalogScript", exported }), Is.EqualTo(0));

            Assert.That(Script(configuration, "Copy").ScriptText, Does.StartWith("// Grüße\n"));
            // The exported file must match the imported bytes exactly, line breaks included.
            Assert.That(File.ReadAllBytes(exported), Is.EqualTo(bytes));
        }

        /// <summary>The exchange XML of one script imported into another: the user agrees to overwrite the other name.</summary>
        [Test, Apartment(ApartmentState.STA)]
        public void ExchangeXmlCarriesNameCommentAndText()
        {
            // Windows Forms needs a display, so the test stops early with a message when none is
            // set.
            Assert.That(Environment.GetEnvironmentVariable("DISPLAY"), Is.Not.Null.And.Not.Empty, "run the tests under xvfb-run -a");
            var configuration = Load();
            string xml = PathTo("limit.xml");
            // The timer plays the user: every 100 ms it looks for the visible "Overwrite script"
            // question and presses Yes.
            var user = new System.Windows.Forms.Timer { Interval = 100 };
            user.Tick += (sender, e) =>
            {
                Form question = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && x.Text == "Overwrite script");
                if (question != null)
                {
                    // Stopping first makes the handler answer only once, even if another tick
                    // arrives before the click has closed the form.
                    user.Stop();
                    // The ampersand is removed because the button text may carry a keyboard
                    // mnemonic.
                    question.Controls.OfType<Button>().Single(x => x.Text.Replace("&", "") == "Yes").PerformClick();
                }
            };
            user.Start();
            var output = new StringWriter();
            // The host prints each action's outcome to the console, so it is captured to check the
            // failing import's message.
            Console.SetOut(output);
            // Order matters: Limit is exported, then renamed to Old, so importing the XML into
            // Copy renames Copy to "Limit" after the overwrite question; the last import feeds the
            // project file itself into Old and must fail.
            int result = Program.Run(configuration, new[] { "file", "Logger/Scripts/Limit", "ExportFederScriptExchangeXml", xml,
                "rename", "Logger/Scripts/Limit", "Old", "file", "Logger/Scripts/Copy", "ImportFederScriptExchangeXml", xml,
                "file", "Logger/Scripts/Old", "ImportFederScriptExchangeXml", PathTo("project.xml") });
            user.Dispose();
            // Standard output is reattached with AutoFlush so later tests still print to the real
            // console.
            Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });

            Assert.That(result, Is.EqualTo(0));
            // The failed import is the last thing printed, and Run still returns 0 even though it
            // failed.
            StringAssert.EndsWith("ImportFederScriptExchangeXml Logger/Scripts/Old: Script import failed: wrong file format.\n", output.ToString());
            // "Limit" is now the former Copy node, since the original script was renamed to Old.
            var copy = Script(configuration, "Limit");
            Assert.That(new[] { copy.Comment, copy.ScriptText }, Is.EqualTo(new[] { "Warns when too fast", "SIGNAL 'Double' (100, 'Speed' * 2);" }));
        }
    }
}
