/*
 * Holds one device's settings in a DevExpress user control: a device type editor and three
 * file-path fields, for a CPU description file, a CPU type file and a configuration script. Each
 * field's button opens a file dialog with its own filter. The dialog starts at the field's current
 * path, or at the user's "Configuration" data directory when the field is empty, and a path it
 * returns replaces the field's text. A checkbox controls whether the device type accepts typed
 * text.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Shared;

namespace EldeLio.Configuration.HelperClasses
{
    [ExcludeFromCodeCoverage]
    public partial class XetkSelectionDeviceWidget: DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// InitializeComponent creates the child editors and layout items that every other member
        /// uses.
        /// </summary>
        public XetkSelectionDeviceWidget()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Disabling the whole control turns off all of its child editors at once.
        /// </summary>
        public void switchEditable(bool editable)
        {
            Enabled = editable;
        }

        /// <summary>
        /// Appends to the current caption rather than replacing it: with num 2, "CPU type" becomes
        /// "CPU type 2", and a second call with 2 gives "CPU type 2 2".
        /// </summary>
        public void SetNumber(int num)
        {
            deviceTypeLayout.Text = $"{deviceTypeLayout.Text} {num}";
            cpuDescLayout.Text = $"{cpuDescLayout.Text} {num}";
            cpuTypeLayout.Text = $"{cpuTypeLayout.Text} {num}";
            xetkCfgLayout.Text = $"{xetkCfgLayout.Text} {num}";
        }

        /// <summary>
        /// When checked, the device type editor accepts typed text; otherwise text entry is
        /// disabled.
        /// </summary>
        public void ManageUserDefinedState()
        {
            if (this.checkEditUserDefined.Checked)
                deviceType.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard;
            else
                deviceType.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
        }

        private void cpuDescFile_ButtonClick(object sender, EventArgs e)
        {
            string defaultPath = ApplicationSettings.GetUserDataDirectory("Configuration");

            //Open ChooseFileDialog
            var path = CALVETIX.Visual.Dialogs.IPEDialogHelper.AskForFile(
                new CALVETIX.Visual.Dialogs.IPEDialogHelper.FileOpenParams(
                    string.IsNullOrEmpty(this.cpuDescFile.Text) ? defaultPath : this.cpuDescFile.Text,
                    Properties.Resources.FileFilter_XetkCpuDescriptionXml,
                    0, false, true));

            // A null or empty result leaves the current path unchanged.
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            this.cpuDescFile.Text = path;
        }

        /// <summary>
        /// Same steps as the CPU description handler, with the CPU type filter.
        /// </summary>
        private void cpuTypeFile_ButtonClick(object sender, EventArgs e)
        {
            string defaultPath = ApplicationSettings.GetUserDataDirectory("Configuration");

            //Open ChooseFileDialog
            var path = CALVETIX.Visual.Dialogs.IPEDialogHelper.AskForFile(
                new CALVETIX.Visual.Dialogs.IPEDialogHelper.FileOpenParams(
                    string.IsNullOrEmpty(this.cpuTypeFile.Text) ? defaultPath : this.cpuTypeFile.Text,
                    Properties.Resources.FileFilter_XetkCpuTypeXml,
                    0, false, true));

            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            this.cpuTypeFile.Text  = path;
        }

        /// <summary>
        /// Same steps again, with the configuration script filter.
        /// </summary>
        private void xetkCfgFile_ButtonClick(object sender, EventArgs e)
        {
            string defaultPath = ApplicationSettings.GetUserDataDirectory("Configuration");

            //Open ChooseFileDialog
            var path = CALVETIX.Visual.Dialogs.IPEDialogHelper.AskForFile(
                new CALVETIX.Visual.Dialogs.IPEDialogHelper.FileOpenParams(
                    string.IsNullOrEmpty(this.xetkCfgFile.Text) ? defaultPath : this.xetkCfgFile.Text,
                    Properties.Resources.FileFilter_XetkScriptConfigCfg,
                    0, false, true));

            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            this.xetkCfgFile.Text = path;
        }

        /// <summary>
        /// Reapplies the editor style whenever the checkbox changes.
        /// </summary>
        private void checkEditUserDefined_CheckedChanged(object sender, EventArgs e)
        {
            ManageUserDefinedState();
        }
    }
}
