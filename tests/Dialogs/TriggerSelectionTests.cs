/*
 * Tests a node's "Show…" button that opens a pool selection dialog, with a timer acting as the
 * user who picks an entry and presses OK. The shared helper writes and loads the project, starts
 * the timer, runs the host's "show" command followed by "export", and returns the offered entries
 * together with the loaded configuration and the exported text. The trigger test then checks which
 * triggers were offered and that the chosen one is stored in the dataset node and written to the
 * export. The mail connection test in the same namespace uses the same helper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Host;
using CALVETIX.Visual.Dialogs;
using EldeLio.Example;
using NUnit.Framework;

namespace EldeLio.Tests.Dialogs
{
    /// <summary>
    /// Needs a display for the dialog, so it runs in a single-threaded apartment like the other
    /// dialog tests.
    /// </summary>
    public class TriggerSelectionTests : DirectoryTests
    {
        /// <summary>
        /// Three triggers, with "Switched off" marked inactive, so the offered list shows whether
        /// inactive ones are left out.
        /// </summary>
        private const string Project = @"<project version=""18.2.0"">
  <node typeName=""DatalogConfiguration"" name=""Configuration"">
    <node typeName=""SystemLoggerArcos15"" name=""Logger"">
      <node typeName=""Triggers"" name=""Triggers"">
        <node typeName=""TriggerStandard"" name=""Ignition on""><parameter name=""term"" type=""string"">1</parameter><parameter name=""persistence"" type=""byte"">0</parameter></node>
        <node typeName=""TriggerStandard"" name=""Switched off"" active=""false""><parameter name=""term"" type=""string"">1</parameter></node>
        <node typeName=""TriggerStandard"" name=""Engine running""><parameter name=""term"" type=""string"">1</parameter><parameter name=""persistence"" type=""byte"">0</parameter></node>
      </node>
      <node typeName=""Datasets"" name=""Datasets"">
        <node typeName=""Dataset"" name=""Dataset 1"">
          <parameter name=""alias"" type=""string"">DS1</parameter>
          <parameter name=""type"" type=""byte"">0</parameter>
          <parameter name=""triggerMode"" type=""int"">2</parameter>
          <parameter name=""pretime"" type=""double"">0</parameter>
          <parameter name=""posttime"" type=""double"">0</parameter>
          <parameter name=""logfilelocation"" type=""byte"">0</parameter>
          <parameter name=""embeddedconfigfile"" type=""byte"">0</parameter>
          <parameter name=""methodfilenameformat"" type=""byte"">0</parameter>
          <parameter name=""protocolfilenameformat"" type=""byte"">0</parameter>
          <parameter name=""structure"" type=""byte"">0</parameter>
          <parameter name=""ziponclose"" type=""bool"">true</parameter>
          <parameter name=""appendendtime"" type=""bool"">false</parameter>
          <parameter name=""compressionlevel"" type=""int"">5</parameter>
          <parameter name=""enableAtfx"" type=""bool"">false</parameter>
          <parameter name=""enableEvent"" type=""bool"">false</parameter>
          <parameter name=""enableFeger"" type=""bool"">false</parameter>
        </node>
      </node>
    </node>
  </node>
</project>";

        /// <summary>
        /// The dataset's start trigger button: the dialog offers the active triggers, the user picks one in the list and
        /// presses OK, and the choice is the dataset's start trigger in the node and in the export.
        /// </summary>
        [Test, Apartment(ApartmentState.STA)]
        public void ChosenTriggerBecomesTheDatasetsStartTrigger()
        {
            // The simulated user picks "Engine running" in the start trigger dialog of "Dataset
            // 1".
            string[] offered = PoolSelectionUser.Show(TestDirectory, Project, "Engine running", "Logger/Datasets/Dataset 1", "ShowStartTriggerSelection",
                out MalConfiguration configuration, out string cfg);

            // The inactive trigger is missing from the list, and the other two keep their project
            // order.
            Assert.That(offered, Is.EqualTo(new[] { "Ignition on", "Engine running" }));
            // Searches the whole tree, since the dataset sits two levels below the logger.
            var dataset = Flat(configuration).Single(x => x.Name == "Dataset 1");
            Assert.That(dataset.GetParameter("start"), Is.EqualTo("Engine running"));
            // The export writes the start trigger quoted, in the dataset's block.
            StringAssert.Contains("      start='Engine running'\r\n", cfg);
        }

        /// <summary>
        /// Yields the node first, then each child's subtree in order, so the whole tree comes out
        /// in pre-order.
        /// </summary>
        private static IEnumerable<IMalNode> Flat(IMalNode node)
        {
            return new[] { node }.Concat(node.ChildMalNodeList.SelectMany(Flat));
        }
    }

    /// <summary>The user at the pool selection dialog: waits for it, reads its list, selects an entry and presses OK.</summary>
    internal static class PoolSelectionUser
    {
        /// <summary>
        /// Writes the project to the directory, loads it and presses the node's Show… button, then exports; the user chooses the
        /// entry meanwhile. Returns the entries the dialog offered, the configuration and the export's text.
        /// </summary>
        public static string[] Show(string directory, string project, string entry, string path, string showName, out MalConfiguration configuration, out string cfg)
        {
            // Without a display Windows Forms cannot show the dialog, so the test fails at once
            // with instructions instead of failing later.
            Assert.That(Environment.GetEnvironmentVariable("DISPLAY"), Is.Not.Null.And.Not.Empty,
                "Windows Forms needs a display: run the tests under xvfb-run -a (as .ci/run does)");
            File.WriteAllText(Path.Combine(directory, "project.xml"), project);
            var loaded = configuration = Program.Load(Path.Combine(directory, "project.xml"));
            // The export goes to a fixed file in the same folder and is read back after Run.
            string file = Path.Combine(directory, "datalog.cfg");
            // Stays null if the dialog never appears, and that null is what the method then
            // returns.
            string[] offered = null;
            // A Windows Forms timer ticks on this thread's message loop, so its handler runs while
            // the host is showing the dialog during Run.
            var user = new System.Windows.Forms.Timer { Interval = 100 };
            user.Tick += (sender, e) =>
            {
                // The first tick that finds a visible pool dialog does the work; earlier ticks
                // return and wait.
                var dialog = Application.OpenForms.OfType<IPESelectPoolObject>().FirstOrDefault(x => x.Visible);
                if (dialog == null)
                {
                    return;
                }
                // Stopped before acting so the selection and click happen only once.
                user.Stop();
                var list = dialog.Controls.OfType<ListView>().Single();
                // The list is read before anything is selected, so the array holds every entry the
                // dialog offered.
                offered = list.Items.Cast<ListViewItem>().Select(x => x.Text).ToArray();
                // Single throws if the wanted entry is missing or shown twice.
                list.Items.Cast<ListViewItem>().Single(x => x.Text == entry).Selected = true;
                // The OK button is looked up inside the dialog's one button panel.
                dialog.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().Single(x => x.Text == "OK").PerformClick();
            };
            user.Start();
            // "show" opens the dialog and stores the choice, and only then does "export" write the
            // file that reflects it.
            int result = Program.Run(loaded, new[] { "show", path, showName, "export", file });
            user.Dispose();

            Assert.That(result, Is.EqualTo(0));
            // The settings are read back with the default encoding.
            cfg = File.ReadAllText(file);
            return offered;
        }
    }
}
