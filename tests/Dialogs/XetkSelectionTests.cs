/*
 * Drives the XETK selection dialog through the example host without a person at the keyboard. A
 * WinForms timer polls every 100 ms for the visible dialog while Program.Run is showing it. When
 * the dialog appears, the timer stops, fills the second device's row and presses OK. Once Run
 * returns, the test reads the XCP node's parameters. They must hold the device name and one
 * comma-separated list per file kind, with an empty first slot.
 */
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using EldeLio.Configuration.HelperClasses;
using EldeLio.Example;
using NUnit.Framework;

namespace EldeLio.Tests.Dialogs
{
    public class XetkSelectionTests : DirectoryTests
    {
        /// <summary>
        /// The XCP station's XETK button: the user ticks only the second device, gives its type and its three files and
        /// presses OK; the files are stored as the second device's, after an empty entry for the first.
        /// </summary>
        [Test, Apartment(ApartmentState.STA)]
        public void FilesOfTheSecondDeviceAloneStayInItsPlace()
        {
            // The dialog is a real WinForms form, so the test needs an X display; without DISPLAY
            // it fails here instead of hanging or crashing inside Run.
            Assert.That(System.Environment.GetEnvironmentVariable("DISPLAY"), Is.Not.Null.And.Not.Empty, "run the tests under xvfb-run -a");
            File.WriteAllText(PathTo("project.xml"), @"<project version=""18.2.0"">
  <node typeName=""DatalogConfiguration"" name=""Configuration"">
    <node typeName=""SystemLoggerArcos15"" name=""Logger"">
      <node typeName=""ConnectorCan"" name=""CAN 01"">
        <node typeName=""CanEcuConfiguration"" name=""ECUs"">
          <node typeName=""CanEcu"" name=""Engine"">
            <node typeName=""CanProtocolXcp"" name=""XCP"" />
          </node>
        </node>
      </node>
    </node>
  </node>
</project>");
            var configuration = Program.Load(PathTo("project.xml"));
            // A WinForms timer fires on the UI thread, so its Tick can reach the dialog's controls
            // while Program.Run is pumping messages for it.
            var user = new System.Windows.Forms.Timer { Interval = 100 };
            user.Tick += (sender, e) =>
            {
                // Program.Run may not have shown the dialog yet at the first ticks, so each tick
                // looks it up again among the open forms.
                var dialog = Application.OpenForms.OfType<XetkSelectionDialog>().FirstOrDefault(x => x.Visible);
                if (dialog == null)
                {
                    // No dialog yet: the timer keeps running and tries again 100 ms later.
                    return;
                }
                // Stopped before touching the dialog, so a later tick cannot fill the fields or
                // click OK a second time.
                user.Stop();
                // Index 1 is the second device's pair of panel and check box; the first device is
                // left unticked and empty.
                var second = dialog.SelectionWidgets()[1];
                second.Item2.Checked = true;
                second.Item1.deviceType.Text = "XETK-S30.0C";
                second.Item1.cpuDescFile.Text = "/xetk/cpu.xml";
                second.Item1.cpuTypeFile.Text = "/xetk/type.xml";
                second.Item1.xetkCfgFile.Text = "/xetk/xetk.cfg";
                ((Button)dialog.AcceptButton).PerformClick();
            };
            user.Start();
            // The show command opens the XCP node found by its path below the system and invokes
            // the named dialog action; Run only returns after OK closes the dialog.
            int result = Program.Run(configuration, new[] { "show", "Logger/CAN 01/ECUs/Engine/XCP", "ShowXetkSelectionDialog" });
            user.Dispose();

            Assert.That(result, Is.EqualTo(0));
            // Five steps down the tree from the configuration: Logger, CAN 01, ECUs, Engine, XCP,
            // each the only child on its level.
            IMalNode xcp = configuration.ChildMalNodeList[0].ChildMalNodeList[0].ChildMalNodeList[0].ChildMalNodeList[0].ChildMalNodeList[0];
            // Each file list keeps a slot per device: the leading comma is the empty entry of the
            // unticked first device, followed by the second device's path.
            Assert.That(new[] { "xetkDevice2Name", "xetkFilesCsvCpuDesc", "xetkFilesCsvCpuType", "xetkFilesCsvConfig" }.Select(xcp.GetParameter),
                Is.EqualTo(new[] { "XETK-S30.0C", ",/xetk/cpu.xml", ",/xetk/type.xml", ",/xetk/xetk.cfg" }));
        }
    }
}
