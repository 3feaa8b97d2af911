using System.Diagnostics.CodeAnalysis;

namespace EldeLio.Configuration.HelperClasses
{
    partial class XetkSelectionDeviceWidget
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.checkEditUserDefined = new DevExpress.XtraEditors.CheckEdit();
            this.xetkCfgFile = new DevExpress.XtraEditors.ButtonEdit();
            this.cpuTypeFile = new DevExpress.XtraEditors.ButtonEdit();
            this.cpuDescFile = new DevExpress.XtraEditors.ButtonEdit();
            this.deviceType = new DevExpress.XtraEditors.ComboBoxEdit();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.deviceTypeLayout = new DevExpress.XtraLayout.LayoutControlItem();
            this.cpuDescLayout = new DevExpress.XtraLayout.LayoutControlItem();
            this.cpuTypeLayout = new DevExpress.XtraLayout.LayoutControlItem();
            this.xetkCfgLayout = new DevExpress.XtraLayout.LayoutControlItem();
            this.userDefinedLayout = new DevExpress.XtraLayout.LayoutControlItem();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditUserDefined.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.xetkCfgFile.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpuTypeFile.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpuDescFile.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.deviceType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.deviceTypeLayout)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpuDescLayout)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpuTypeLayout)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.xetkCfgLayout)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.userDefinedLayout)).BeginInit();
            this.SuspendLayout();
            // 
            // layoutControl1
            // 
            this.layoutControl1.Controls.Add(this.checkEditUserDefined);
            this.layoutControl1.Controls.Add(this.xetkCfgFile);
            this.layoutControl1.Controls.Add(this.cpuTypeFile);
            this.layoutControl1.Controls.Add(this.cpuDescFile);
            this.layoutControl1.Controls.Add(this.deviceType);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(499, 0, 650, 400);
            this.layoutControl1.Root = this.layoutControlGroup1;
            this.layoutControl1.Size = new System.Drawing.Size(753, 135);
            this.layoutControl1.TabIndex = 0;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // checkEditUserDefined
            // 
            this.checkEditUserDefined.Location = new System.Drawing.Point(2, 2);
            this.checkEditUserDefined.Name = "checkEditUserDefined";
            this.checkEditUserDefined.Properties.Caption = "User defined device type";
            this.checkEditUserDefined.Size = new System.Drawing.Size(749, 19);
            this.checkEditUserDefined.StyleController = this.layoutControl1;
            this.checkEditUserDefined.TabIndex = 8;
            this.checkEditUserDefined.CheckedChanged += new System.EventHandler(this.checkEditUserDefined_CheckedChanged);
            // 
            // xetkCfgFile
            // 
            this.xetkCfgFile.Location = new System.Drawing.Point(97, 97);
            this.xetkCfgFile.Name = "xetkCfgFile";
            this.xetkCfgFile.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.xetkCfgFile.Size = new System.Drawing.Size(654, 20);
            this.xetkCfgFile.StyleController = this.layoutControl1;
            this.xetkCfgFile.TabIndex = 7;
            this.xetkCfgFile.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.xetkCfgFile_ButtonClick);
            // 
            // cpuTypeFile
            // 
            this.cpuTypeFile.Location = new System.Drawing.Point(97, 73);
            this.cpuTypeFile.Name = "cpuTypeFile";
            this.cpuTypeFile.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.cpuTypeFile.Size = new System.Drawing.Size(654, 20);
            this.cpuTypeFile.StyleController = this.layoutControl1;
            this.cpuTypeFile.TabIndex = 6;
            this.cpuTypeFile.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.cpuTypeFile_ButtonClick);
            // 
            // cpuDescFile
            // 
            this.cpuDescFile.Location = new System.Drawing.Point(97, 49);
            this.cpuDescFile.Name = "cpuDescFile";
            this.cpuDescFile.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.cpuDescFile.Size = new System.Drawing.Size(654, 20);
            this.cpuDescFile.StyleController = this.layoutControl1;
            this.cpuDescFile.TabIndex = 5;
            this.cpuDescFile.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.cpuDescFile_ButtonClick);
            // 
            // deviceType
            // 
            this.deviceType.Location = new System.Drawing.Point(97, 25);
            this.deviceType.Name = "deviceType";
            this.deviceType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Close)});
            this.deviceType.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.deviceType.Size = new System.Drawing.Size(654, 20);
            this.deviceType.StyleController = this.layoutControl1;
            this.deviceType.TabIndex = 4;
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.deviceTypeLayout,
            this.cpuDescLayout,
            this.cpuTypeLayout,
            this.xetkCfgLayout,
            this.userDefinedLayout});
            this.layoutControlGroup1.Name = "Root";
            this.layoutControlGroup1.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.layoutControlGroup1.Size = new System.Drawing.Size(753, 135);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // deviceTypeLayout
            // 
            this.deviceTypeLayout.Control = this.deviceType;
            this.deviceTypeLayout.Location = new System.Drawing.Point(0, 23);
            this.deviceTypeLayout.Name = "deviceTypeLayout";
            this.deviceTypeLayout.Size = new System.Drawing.Size(753, 24);
            this.deviceTypeLayout.Text = "Device type";
            this.deviceTypeLayout.TextSize = new System.Drawing.Size(92, 13);
            // 
            // cpuDescLayout
            // 
            this.cpuDescLayout.Control = this.cpuDescFile;
            this.cpuDescLayout.Location = new System.Drawing.Point(0, 47);
            this.cpuDescLayout.Name = "cpuDescLayout";
            this.cpuDescLayout.Size = new System.Drawing.Size(753, 24);
            this.cpuDescLayout.Text = "CPU description file";
            this.cpuDescLayout.TextSize = new System.Drawing.Size(92, 13);
            // 
            // cpuTypeLayout
            // 
            this.cpuTypeLayout.Control = this.cpuTypeFile;
            this.cpuTypeLayout.Location = new System.Drawing.Point(0, 71);
            this.cpuTypeLayout.Name = "cpuTypeLayout";
            this.cpuTypeLayout.Size = new System.Drawing.Size(753, 24);
            this.cpuTypeLayout.Text = "CPU type file";
            this.cpuTypeLayout.TextSize = new System.Drawing.Size(92, 13);
            // 
            // xetkCfgLayout
            // 
            this.xetkCfgLayout.Control = this.xetkCfgFile;
            this.xetkCfgLayout.Location = new System.Drawing.Point(0, 95);
            this.xetkCfgLayout.Name = "xetkCfgLayout";
            this.xetkCfgLayout.Size = new System.Drawing.Size(753, 40);
            this.xetkCfgLayout.Text = "XETK CFG file";
            this.xetkCfgLayout.TextSize = new System.Drawing.Size(92, 13);
            // 
            // userDefinedLayout
            // 
            this.userDefinedLayout.Control = this.checkEditUserDefined;
            this.userDefinedLayout.Location = new System.Drawing.Point(0, 0);
            this.userDefinedLayout.Name = "userDefinedLayout";
            this.userDefinedLayout.Size = new System.Drawing.Size(753, 23);
            this.userDefinedLayout.TextSize = new System.Drawing.Size(0, 0);
            this.userDefinedLayout.TextVisible = false;
            // 
            // XetkSelectionDeviceWidget
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.layoutControl1);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "XetkSelectionDeviceWidget";
            this.Size = new System.Drawing.Size(753, 135);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.checkEditUserDefined.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.xetkCfgFile.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpuTypeFile.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpuDescFile.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.deviceType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.deviceTypeLayout)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpuDescLayout)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpuTypeLayout)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.xetkCfgLayout)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.userDefinedLayout)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        public DevExpress.XtraEditors.ButtonEdit xetkCfgFile;
        public DevExpress.XtraEditors.ButtonEdit cpuTypeFile;
        public DevExpress.XtraEditors.ButtonEdit cpuDescFile;
        public DevExpress.XtraEditors.ComboBoxEdit deviceType;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.LayoutControlItem deviceTypeLayout;
        private DevExpress.XtraLayout.LayoutControlItem cpuDescLayout;
        private DevExpress.XtraLayout.LayoutControlItem cpuTypeLayout;
        private DevExpress.XtraLayout.LayoutControlItem xetkCfgLayout;
        public DevExpress.XtraEditors.CheckEdit checkEditUserDefined;
        private DevExpress.XtraLayout.LayoutControlItem userDefinedLayout;
    }
}
