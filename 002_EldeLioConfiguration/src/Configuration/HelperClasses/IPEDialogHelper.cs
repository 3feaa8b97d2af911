/*
 * Builds preconfigured, skinned dialog instances from parameter objects, and runs the standard
 * file open and save dialogs. Each Get method copies the settings of a params object derived from
 * BaseDialogParams onto a new dialog, adapts it to a DevExpress skin and returns it without
 * showing it, so the caller decides when to show it. The AskFor methods instead show a file dialog
 * modally and turn the outcome into a filename, a filter index or a cancel marker. The Xetk pair
 * works as a round trip: GetXetkSelectionDialog fills one widget row per XetkExchange entry, and
 * GetXetkParametersFromDialog reads the rows back in the same order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using CALVETIX.Visual.Dialogs;
using CALVETIX.Visual.Types;
using CALVETIX.Import.Dialog;
using CALVETIX.Visual.Controls;
using OpenIpeMotionImportApp.IPEmotionStubs;
using DevExpress.XtraGrid.Columns;
using CALVETIX.Shared;

namespace EldeLio.Configuration.HelperClasses
{
    [ExcludeFromCodeCoverage]
    public class IPEDialogHelper
    {
        #region StaticConstructor
        /// <summary>
        /// Runs once, before the first static method of this class is used, so skins are enabled
        /// and the skin assembly is registered before any Get method resolves a skin; creating a
        /// nested params object alone does not trigger it.
        /// </summary>
        static IPEDialogHelper()
        {
            DevExpress.Skins.SkinManager.EnableFormSkins();
            DevExpress.Skins.SkinManager.Default.RegisterAssembly(typeof(DevExpress.UserSkins.CALVETIXSkins_18_1_4).Assembly);
        }
        #endregion

        /// <summary>
        /// Settings common to every dialog params object; the constructor fills defaults that
        /// callers may overwrite through the setters before passing the object to a Get or AskFor
        /// method.
        /// </summary>
        public abstract class BaseDialogParams
        {
            #region PublicMethods
            protected BaseDialogParams(string dialogCaption)
            {
                this.DialogCaption = dialogCaption;
                // A fixed application name, which GetFormulaEditor passes on to the editor.
                this.ApplicationName = "IPEmotion";
                // Uses the current process's main window as owner; Control.FromHandle returns null
                // when that handle is zero or is not a control of this process, and Owner is then
                // null.
                this.Owner = (Form)Control.FromHandle(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle);
                this.HelpFilesPath = Helper.GetHelpPath();
            }
            #endregion

            #region PublicProperties
            public string DialogCaption { get; set; }
            public string ApplicationName { get; set; }
            public Form Owner { get; set; }
            public string HelpFilesPath { get; set; }
            #endregion
        }

        public class FormulaEditorParams : BaseDialogParams
        {
            #region PublicMethods
            public FormulaEditorParams(IList<FormulaElement> operators, IList<FormulaOperand> operands, FormulaPoolElement[] poolElements,
                                       FormulaValidateEventHandler validationHandler, string dialogCaption, string initialFormulaString = "")
                : base(dialogCaption)
            {
                this.Operators = operators;
                this.Operands = operands;
                this.PoolElements = poolElements;
                this.ValidationHandler = validationHandler;
                this.InitialFormulaString = initialFormulaString;

                // By default, operand names in formulas are enclosed in double quotes on both
                // sides; GetFormulaEditor hands both delimiters to the editor.
                this.VariablePrefix = "\"";
                this.VariablePostfix = "\"";
            }
            #endregion

            #region PublicProperties
            public IList<FormulaElement> Operators { get; set; }
            public IList<FormulaOperand> Operands { get; set; }
            public FormulaPoolElement[] PoolElements { get; set; }
            public FormulaValidateEventHandler ValidationHandler { get; set; }
            public string InitialFormulaString { get; set; }
            public string VariablePrefix { get; set; }
            public string VariablePostfix { get; set; }
            #endregion
        }

        /// <summary>
        /// Copies every params value onto a new editor, including the initial formula text, and
        /// then applies the skin of a fresh default look and feel.
        /// </summary>
        public static IPEForumlaEditor GetFormulaEditor(FormulaEditorParams parameters)
        {
            IPEForumlaEditor fe = new IPEForumlaEditor(parameters.Operators, parameters.Operands, parameters.PoolElements, parameters.ValidationHandler);
            fe.Text = parameters.DialogCaption;
            fe.ApplicationName = parameters.ApplicationName;
            fe.Owner = parameters.Owner;
            fe.HelpFilesPath = parameters.HelpFilesPath;
            fe.Formula = parameters.InitialFormulaString;
            fe.VariablePrefix = parameters.VariablePrefix;
            fe.VariablePostfix = parameters.VariablePostfix;

            fe.AdaptToSkin(DevExpress.Skins.CommonSkins.GetSkin(new IPEDefaultLookAndFeel().LookAndFeel));
            return fe;
        }

        public class AcceptanceFilterParams : BaseDialogParams
        {
            #region PublicMethods
            public AcceptanceFilterParams(string dialogCaption)
                : base(dialogCaption)
            {
            }
            #endregion
        }

        public static IPEAcceptanceFilterDialog GetAcceptanceFilterDialog(AcceptanceFilterParams parameters)
        {
            // The same look-and-feel object is given to the dialog constructor and used for
            // AdaptToSkin, so both work with one skin.
            IPEDefaultLookAndFeel lookAndFeel = new IPEDefaultLookAndFeel();
            // Dialog state is kept in the per-user file AcceptanceFilter.xml inside the
            // application data directory named UserSettings.
            string configFileName = Path.Combine(ApplicationSettings.GetApplicationDataDirectory("UserSettings"), "AcceptanceFilter.xml");
            BusConnectorStub busConnectorStub = new BusConnectorStub();
            IPEAcceptanceFilterDialog afd = new IPEAcceptanceFilterDialog(parameters.Owner, lookAndFeel, configFileName, busConnectorStub);
            afd.Text = parameters.DialogCaption;
            // Dafaultmäßig werden die Bus IDs des Devices angezeigt, die im Configuration Service dem
            // jeweiligen Treiber-Einschub zugewiesen wurden. Wir sind der Meinung, der Anwender will die nicht sehen.
            // Aus diesem Grund zeigen wir die Spalte BusID nicht an.
            afd.ShowConnectorColumn = false;

            afd.AdaptToSkin(DevExpress.Skins.CommonSkins.GetSkin(lookAndFeel.LookAndFeel));
            return afd;
        }
        /// <summary>
        /// Unlike the other params types, this one carries its own skin name and window size.
        /// </summary>
        public class PropertySetFormParams : BaseDialogParams
        {
            #region PublicMethods
            public PropertySetFormParams(string skinName, string dialogCaption, IList nodeList, NodePropertySet propertySet,
                                         int width, int height)
                : base(dialogCaption)
            {
                this.SkinName = skinName;
                this.NodeList = nodeList;
                this.PropertySet = propertySet;
                this.Width = width;
                this.Height = height;
            }
            #endregion

            #region PublicProperties
            public string SkinName { get; set; }
            public int Width { get; set; }
            public int Height { get; set; }
            public IList NodeList { get; set; }
            public NodePropertySet PropertySet { get; set; }
            #endregion
        }

        /// <summary>
        /// Settings are applied in order: caption, owner and size, then a per-form skin derived
        /// from SkinName through HudSkin. UseDefaultLookAndFeel must be false or the form keeps the
        /// application-wide skin, and AdaptToSkin reads the form's own LookAndFeel only after both
        /// are set. The node list and property set are loaded last.
        /// </summary>
        public static IPEPropertySetForm GetPropertySetForm(PropertySetFormParams parameters)
        {
            // The form is bound to the file OneTimeSettings.xml, given by name only.
            IPEPropertySetForm propertySetForm = new IPEPropertySetForm("OneTimeSettings.xml");
            propertySetForm.Text = parameters.DialogCaption;
            propertySetForm.Owner = parameters.Owner;
            propertySetForm.Width = parameters.Width;
            propertySetForm.Height = parameters.Height;
            propertySetForm.LookAndFeel.SkinName = IPEDefaultLookAndFeel.HudSkin(parameters.SkinName);
            propertySetForm.LookAndFeel.UseDefaultLookAndFeel = false;
            propertySetForm.AdaptToSkin(DevExpress.Skins.CommonSkins.GetSkin(propertySetForm.LookAndFeel));

            propertySetForm.InitFromPropertySet(parameters.NodeList, parameters.PropertySet);
            return propertySetForm;
        }
        public class PoolSelectionParams : BaseDialogParams
        {
            #region PublicMethods
            public PoolSelectionParams(string dialogCaption, List<IPoolObject> poolObjects)
                : base(dialogCaption)
            {
                this.PoolObjectList = poolObjects;
            }
            #endregion

            #region PublicProperties
            public List<IPoolObject> PoolObjectList { get; set; }
            #endregion
        }

        /// <summary>
        /// The skin is applied before Init fills the dialog with the pool objects.
        /// </summary>
        public static IPESelectPoolObject GetPoolSelectionDialog(PoolSelectionParams parameters)
        {
            IPESelectPoolObject poolSelectionDialog = new IPESelectPoolObject();
            poolSelectionDialog.Text = parameters.DialogCaption;
            poolSelectionDialog.AdaptToSkin(DevExpress.Skins.CommonSkins.GetSkin(new IPEDefaultLookAndFeel().LookAndFeel));
            poolSelectionDialog.Init(parameters.PoolObjectList);
            return poolSelectionDialog;
        }
        public class MultiSelectionParams : BaseDialogParams
        {
            #region PublicMethods
            public MultiSelectionParams(string dialogCaption, IList selectableObjects,
                                        List<bool> initialSelection)
                : base(dialogCaption)
            {
                this.SelectableObjects = selectableObjects;
                this.InitialSelection = initialSelection;
            }
            #endregion

            #region PublicProperties
            public IList SelectableObjects { get; set; }
            public List<bool> InitialSelection { get; set; }
            #endregion
        }

        public static FormSelection GetMultiSelectionDialog(MultiSelectionParams parameters)
        {
            FormSelection multiSelectionDialog = new FormSelection();
            multiSelectionDialog.Text = parameters.DialogCaption;
            multiSelectionDialog.AdaptToSkin(DevExpress.Skins.CommonSkins.GetSkin(new IPEDefaultLookAndFeel().LookAndFeel));
            // The item count is taken from SelectableObjects and the initial selection is passed
            // as an array, so both lists must be non-null; the grid layout is bound to
            // SelectionDialogLayout.xml and no column collection is given.
            multiSelectionDialog.Init(parameters.SelectableObjects, parameters.SelectableObjects.Count, (GridColumnCollection)null, "SelectionDialogLayout.xml", parameters.InitialSelection.ToArray(), 0);
            return multiSelectionDialog;
        }

        /// <summary>
        /// Adds the folder, the filter string and the starting filter index, which open and save
        /// dialogs share; InitialFilterIndex defaults to 0.
        /// </summary>
        public abstract class BaseFileExplorerDialogParams : BaseDialogParams
        {
            #region PublicMethods
            protected BaseFileExplorerDialogParams(string dialogCaption, string initialDirectory,
                                                string filter, int initialFilterIndex = 0)
                : base(dialogCaption)
            {
                this.InitialDirectory = initialDirectory;
                this.Filter = filter;
                this.InitialFilterIndex = initialFilterIndex;
            }
            #endregion

            #region PublicProperties
            public string InitialDirectory { get; set; }
            public string Filter { get; set; }
            public int InitialFilterIndex { get; set; }
            #endregion
        }

        /// <summary>
        /// <code>Tuple.Item1</code> Returns the index of the filter selected in the file dialog box. The first filter has a filter index of 1 when the dialog is displayed.
        /// Returns -1 if the user has clicked 'Cancel'.
        /// <code>Tuple.Item2</code> Returns a single filename if any was chosen. Empty string if the user has clicked 'Cancel'.
        /// </summary>
        public static Tuple<int, string> AskForFileAndType(BaseFileExplorerDialogParams parameters)
        {
            // Dispatches on the runtime type. A FileOpenParams or FileSaveParams is cast so that
            // the specific overload runs; any other subclass gets the cancel result (-1, empty)
            // without a dialog being shown. Calls made with a variable typed as the base class
            // land here, so this check is what routes them.
            var openParams = parameters as FileOpenParams;
            if (openParams != null)
            {
                return AskForFileAndType(openParams);
            }

            var saveParams = parameters as FileSaveParams;
            if (saveParams != null)
            {
                return AskForFileAndType(saveParams);
            }

            return new Tuple<int, string>(-1, string.Empty);
        }

        /// <summary>
        /// Keeps only the filename, which is empty when the dialog was cancelled or the params type
        /// is not handled.
        /// </summary>
        public static string AskForFile(BaseFileExplorerDialogParams parameters)
        {
            return AskForFileAndType(parameters).Item2;
        }

        /// <summary>
        /// Settings for an open dialog; the caption is always empty, and multi-select and the
        /// existence check stay off unless requested.
        /// </summary>
        public class FileOpenParams : BaseFileExplorerDialogParams
        {
            #region PublicMethods
            public FileOpenParams(string initialDirectory, string filter,
                                  int initialFilterIndex = 0, bool allowMultiSelect = false,
                                  bool checkFileExists = false)
                : base(string.Empty, initialDirectory, filter, initialFilterIndex)
            {
                this.AllowMultiSelect = allowMultiSelect;
                this.CheckFileExists = checkFileExists;
            }
            #endregion

            #region PublicProperties
            public bool AllowMultiSelect { get; set; }
            public bool CheckFileExists { get; set; }
            #endregion
        }

        /// <summary>
        /// Builds the dialog without showing it. RestoreDirectory makes the dialog put the
        /// process's current directory back after it closes, so browsing does not change relative
        /// paths for the rest of the program.
        /// </summary>
        public static OpenFileDialog GetOpenFileDialog(FileOpenParams parameters)
        {
            return new OpenFileDialog()
            {
                InitialDirectory = parameters.InitialDirectory,
                Filter = parameters.Filter,
                FilterIndex = parameters.InitialFilterIndex,
                Multiselect = parameters.AllowMultiSelect,
                CheckFileExists = parameters.CheckFileExists,
                RestoreDirectory = true
            };
        }

        /// <summary>
        /// <code>Tuple.Item1</code> Returns the index of the filter selected in the file dialog box. The first filter has a filter index of 1 when the dialog is displayed.
        /// Returns -1 if the user has clicked 'Cancel'.
        /// <code>Tuple.Item2</code> Returns a single filename if any was chosen. Empty string if the user has clicked 'Cancel'.
        /// </summary>
        public static Tuple<int, string> AskForFileAndType(FileOpenParams parameters)
        {
            OpenFileDialog openFileDialog = GetOpenFileDialog(parameters);

            // Any result other than OK, such as Cancel, yields (-1, empty).
            if (openFileDialog.ShowDialog(parameters.Owner) != DialogResult.OK)
            {
                return new Tuple<int, string>(-1, string.Empty);
            }

            // With multi-select on, only the first chosen file is returned; AskForFiles returns
            // them all.
            return new Tuple<int, string>(openFileDialog.FilterIndex, openFileDialog.FileNames[0]);
        }

        public static string AskForFile(FileOpenParams parameters)
        {
            return AskForFileAndType(parameters).Item2;
        }

        /// <summary>
        /// Return all chosen filenames or an empty array if the user has clicked 'Cancel'
        /// </summary>
        public static string[] AskForFiles(FileOpenParams parameters)
        {
            // Uses the same dialog setup as AskForFileAndType, but passes on the whole FileNames
            // array.
            OpenFileDialog openFileDialog = GetOpenFileDialog(parameters);

            if (openFileDialog.ShowDialog(parameters.Owner) != DialogResult.OK)
            {
                // Returns an empty array rather than null, so callers can loop over the result
                // without a null check.
                return new string[0];
            }

            return openFileDialog.FileNames;
        }



        /// <summary>
        /// Settings for a save dialog; DefaultFileName prefills the name box and defaults to empty.
        /// </summary>
        public class FileSaveParams : BaseFileExplorerDialogParams
        {
            #region PublicMethods
            public FileSaveParams(string initialDirectory, string filter,
                                  int initialFilterIndex = 0, string defaultFileName = "")
                : base(string.Empty, initialDirectory, filter, initialFilterIndex)
            {
                this.DefaultFileName = defaultFileName;
            }
            #endregion

            #region PublicProperties
            public string DefaultFileName { get; set; }
            #endregion
        }

        /// <summary>
        /// AddExtension appends the extension of the selected filter when the user types a name
        /// without one, so typing report while the filter *.csv is selected gives report.csv.
        /// OverwritePrompt asks before an existing file is replaced.
        /// </summary>
        public static SaveFileDialog GetSaveFileDialog(FileSaveParams parameters)
        {
            return new SaveFileDialog()
            {
                InitialDirectory = parameters.InitialDirectory,
                Filter = parameters.Filter,
                FilterIndex = parameters.InitialFilterIndex,
                RestoreDirectory = true,
                AddExtension = true,
                OverwritePrompt = true,
                FileName = parameters.DefaultFileName
            };
        }

        /// <summary>
        /// <code>Tuple.Item1</code> Returns the index of the filter selected in the file dialog box. The first filter has a filter index of 1 when the dialog is displayed.
        /// Returns -1 if the user has clicked 'Cancel'.
        /// <code>Tuple.Item2</code> Returns a single filename if any was chosen. Empty string if the user has clicked 'Cancel'.
        /// </summary>
        public static Tuple<int, string> AskForFileAndType(FileSaveParams parameters)
        {
            SaveFileDialog saveFileDialog = GetSaveFileDialog(parameters);

            if (saveFileDialog.ShowDialog(parameters.Owner) != DialogResult.OK)
            {
                return new Tuple<int, string>(-1, string.Empty);
            }

            // A save dialog yields a single name, which is read as the first entry of FileNames.
            return new Tuple<int, string>(saveFileDialog.FilterIndex, saveFileDialog.FileNames[0]);
        }

        public static string AskForFile(FileSaveParams parameters)
        {
            return AskForFileAndType(parameters).Item2;
        }

        #region Extended XETK Selection Dialog
        /// <summary>
        /// Holds one device row of the selection dialog. Because this is a struct, a default
        /// instance has all fields null, and GetXetkParametersFromDialog returns such instances for
        /// rows it does not read.
        /// </summary>
        public struct XetkExchange
        {
            public string DeviceName;
            public List<string> DeviceNameOptions;
            public string CpuDescriptionXml;
            public string CpuTypeXml;
            public string XetkCfg;
        }
        #endregion

        /// <summary>
        /// Pairs entries with widget rows by index, up to the shorter of the two lists: extra
        /// entries are ignored and extra rows stay as created. A null widget or a null checkbox in
        /// a row is skipped on its own.
        /// </summary>
        public static XetkSelectionDialog GetXetkSelectionDialog(List<XetkExchange> exchange)
        {
            XetkSelectionDialog selDia = new XetkSelectionDialog();
            List<Tuple<XetkSelectionDeviceWidget, DevExpress.XtraEditors.CheckEdit>> selectionWidgets = selDia.SelectionWidgets();

            for (int i = 0; i < exchange.Count && i < selectionWidgets.Count; i++)
            {
                XetkSelectionDeviceWidget widget = selectionWidgets[i].Item1;
                DevExpress.XtraEditors.CheckEdit enabled = selectionWidgets[i].Item2;

                if (widget != null)
                {
                    // DeviceNameOptions must be non-null here, because AddRange and Contains are
                    // called on it.
                    widget.deviceType.Properties.Items.AddRange(exchange[i].DeviceNameOptions.ToArray());
                    widget.deviceType.Text = exchange[i].DeviceName;
                    // Marks the name as user-defined when it is not one of the options; with
                    // options A and B and the name C, the box is checked. ManageUserDefinedState
                    // is called only after the checkbox has been set.
                    widget.checkEditUserDefined.Checked = !exchange[i].DeviceNameOptions.Contains(exchange[i].DeviceName);
                    widget.ManageUserDefinedState();
                    widget.cpuDescFile.Text = exchange[i].CpuDescriptionXml;
                    widget.cpuTypeFile.Text = exchange[i].CpuTypeXml;
                    widget.xetkCfgFile.Text = exchange[i].XetkCfg;
                }
                if (enabled != null)
                {
                    // The row's checkbox is switched on when any of the three file paths is
                    // non-empty. It is never switched off here, so an entry with all paths empty
                    // leaves the checkbox in its initial state.
                    if (!String.IsNullOrEmpty(exchange[i].CpuDescriptionXml) || !String.IsNullOrEmpty(exchange[i].CpuTypeXml) || !String.IsNullOrEmpty(exchange[i].XetkCfg))
                    {
                        enabled.Checked = true;
                    }
                }
            }

            // The skin is applied after all rows have been filled.
            selDia.AdaptToSkin(DevExpress.Skins.CommonSkins.GetSkin(new IPEDefaultLookAndFeel().LookAndFeel));
            return selDia;
        }


        /// <summary>
        /// Reads back one entry per widget row, in row order, so entry i matches entry i given to
        /// GetXetkSelectionDialog. A row without a checkbox counts as enabled. A disabled row or a
        /// null widget still adds an entry, a default one whose fields are all null, and
        /// DeviceNameOptions is never filled.
        /// </summary>
        public static List<XetkExchange> GetXetkParametersFromDialog(XetkSelectionDialog selDia)
        {
            List<XetkExchange> exchange = new List<XetkExchange>();

            foreach (Tuple<XetkSelectionDeviceWidget, DevExpress.XtraEditors.CheckEdit> selectionWidget in selDia.SelectionWidgets())
            {
                XetkExchange param;
                param = new XetkExchange();

                XetkSelectionDeviceWidget widget = selectionWidget.Item1;
                DevExpress.XtraEditors.CheckEdit enabled = selectionWidget.Item2;

                if (widget != null)
                {
                    if (enabled == null || enabled.Checked == true)
                    {
                        param.DeviceName = widget.deviceType.Text;
                        param.CpuDescriptionXml = widget.cpuDescFile.Text;
                        param.CpuTypeXml = widget.cpuTypeFile.Text;
                        param.XetkCfg = widget.xetkCfgFile.Text;
                    }
                }

                // Every row adds an entry, so the list length always equals the number of rows.
                exchange.Add(param);
            }

            return exchange;
        }
    }
}
