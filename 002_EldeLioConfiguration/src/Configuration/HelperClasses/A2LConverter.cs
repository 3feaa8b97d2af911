using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Acquisition.MalApiEx;
using CALVETIX.Shared;
using CALVETIX.Visual.Controls;
using CALVETIX.Visual.Dialogs;

namespace EldeLio.Configuration.HelperClasses
{
    /// <summary>
    /// Contains methods to export/import a configuration in different formats.
    /// </summary>
    public static class A2LConverter
    {
        /// <summary>
        /// This class is used to hold the parameters, which are needed to start the a2l-converter.
        /// </summary>
        private class StartConverterParams
        {
            /// <summary>
            /// The arguments to call the converter. No file path information required here.
            /// </summary>
            public string Arguments { get; set; }

            /// <summary>
            /// The converter command. Defines the type of result view header and the possible return values.
            /// </summary>
            public A2LConverterCommand Command { get; set; }

            /// <summary>
            /// The caption information of the results dialog. It is determined by the command.
            /// </summary>
            [ExcludeFromCodeCoverage]
            public string DialogCaption
            {
                get
                {
                    switch (Command)
                    {
                        case A2LConverterCommand.Convert:
                            return Properties.Resources.A2LConverter_Convert;
                        case A2LConverterCommand.Decompress:
                            return Properties.Resources.A2LConverter_Decompress;
                        case A2LConverterCommand.Compare:
                            return Properties.Resources.A2LConverter_Compare;
                    }

                    return Properties.Resources.A2LConverter_Convert;
                }
            }

            /// <summary>
            /// Flag, whether the call to the a2l-converter will suppress the results dialog.
            /// </summary>
            public bool SuppressDialogs { get; set; }

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="arguments"></param>
            /// <param name="command"></param>
            /// <param name="suppressDialogs">Flag, whether the call to the a2l-converter will suppress the results 
            /// dialog. Optional; default: Display dialogs.</param>
            public StartConverterParams(string arguments, A2LConverterCommand command, bool suppressDialogs = false)
            {
                Arguments = arguments;
                Command = command;
                SuppressDialogs = suppressDialogs;
            }
        }

        // All supported file types of configuration and converter related files. Order of occurrence is important.
        public enum FileType
        {
            Unknown = 0,
            A2L,
            ZlibCcmi,
            ZlibCfgInclude,
            PlainCcmi,
            PlainCfgInclude,
            XetkCpuDescription,
            XetkCpuType,
            XetkScriptConfig
        }

        /// <summary>
        /// Class to provide file filter strings.
        /// </summary>
        public class FileFilter
        {
            /// <summary>
            /// The file types, which are applicable for this filter.
            /// The order of occurrence is important.
            /// </summary>
            public List<FileType> FileTypes { get; set; }

            /// <summary>
            /// The combined filter string.
            /// </summary>
            public string Filter
            {
                get
                {
                    if (FileTypes == null || FileTypes.Count == 0)
                    {
                        return string.Empty;
                    }
                    var ret = "";
                    foreach (var type in FileTypes)
                    {
                        var filter = GetFilterOfType(type);
                        if (string.IsNullOrEmpty(filter))
                        {
                            continue;
                        }
                        ret = string.IsNullOrEmpty(ret) ? filter : ret + '|' + filter;
                    }
                    return ret;
                }
            }

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="types">The file types, which are applicable for this filter.</param>
            public FileFilter(List<FileType> types)
            {
                FileTypes = types;
            }

            /// <summary>
            /// For a given file type, returns it's filter string.
            /// </summary>
            /// <param name="type">The given file type.</param>
            /// <returns>The filter string.</returns>
            [ExcludeFromCodeCoverage]
            private static string GetFilterOfType(FileType type)
            {
                switch (type)
                {
                    case FileType.ZlibCcmi:
                        return Properties.Resources.A2LConverter_FileFilter_Ccmi_Zlib;
                    case FileType.ZlibCfgInclude:
                        return Properties.Resources.A2LConverter_FileFilter_CfgInclude_Zlib;
                    case FileType.PlainCcmi:
                        return Properties.Resources.A2LConverter_FileFilter_Ccmi_Plain;
                    case FileType.PlainCfgInclude:
                        return Properties.Resources.A2LConverter_FileFilter_CfgInclude_Plain;
                    case FileType.A2L:
                        return Properties.Resources.A2LConverter_FileFilter_A2L;
                    case FileType.XetkCpuDescription:
                        return Properties.Resources.A2LConverter_FileFilter_XetkCpuDescription;
                    case FileType.XetkCpuType:
                        return Properties.Resources.A2LConverter_FileFilter_XetkCpuType;
                    case FileType.XetkScriptConfig:
                        return Properties.Resources.A2LConverter_FileFilter_XetkScriptConfig;
                    default:
                        return string.Empty;
                }
            }

            /// <summary>
            /// Get the file type of an applied filter index, returned by an IPEDialogHelper.AskForFileNameAndType() 
            /// call.
            /// </summary>
            /// <param name="index">The applied filter index.</param>
            /// <returns>The determined file type. Can be FileType.Unknown.</returns>
            public FileType GetTypeAtFilterIndex(int index)
            {
                if (index <= 0 || index > FileTypes.Count)
                {
                    return FileType.Unknown;
                }
                return FileTypes[index-1];
            }

            /// <summary>
            /// Get the index of the first file type, which has an opposite compression type (e.g. Zlib <-> Plain), as 
            /// given by the parameter. Used to determine a meaningful filter of a save file dialog (e.g. CassEdit Zlib 
            /// Export, but Intermediate Export is Plain).
            /// </summary>
            /// <param name="type">Given file type.</param>
            /// <returns>If found, the index of the opposite compressing type, which can be passed to the initial filter
            /// index param of an IPEDialogHelper.AskForFileNameAndType() call. Else, -1.</returns>
            public int GetFilterIndexOfOppositeCompressionType(FileType type)
            {
                var ret = -1;
                switch (type)
                {
                    case FileType.ZlibCcmi:
                        ret = FileTypes.IndexOf(FileType.PlainCcmi);
                        break;
                    case FileType.ZlibCfgInclude:
                        ret = FileTypes.IndexOf(FileType.PlainCfgInclude);
                        break;
                    case FileType.PlainCcmi:
                        ret = FileTypes.IndexOf(FileType.ZlibCcmi);
                        break;
                    case FileType.PlainCfgInclude:
                        ret = FileTypes.IndexOf(FileType.ZlibCfgInclude);
                        break;
                }

                if (ret >= 0)
                {
                    return ret + 1;
                }

                return -1;
            }
        }

        /// <summary>
        /// Class to hold parameters, which are needed for the export / import of configurations, which are called from
        /// different (Logger) context menu items.
        /// </summary>
        public class ConverterGuiParams
        {
            // The context (Logger/System) malNode, from which the menu item was invoked.
            public IMalNode MalNode { get; private set; }
            // The current DATALOG version.
            public DatalogVersion CurrentVersion { get; private set; }
            // The name of the parameter, holding the last selected, unspecific (A2L, CfgInclude, CCMI) input directory.
            public string ParameterNameLastInputDir { get; private set; }
            // The name of the parameter, holding the last selected, unspecific (A2L, CfgInclude, CCMI) output directory.
            public string ParameterNameLastOutputDir { get; private set; }
            // The name of the parameter, holding the last selected XCP - XETK CPU Description directory.
            public string ParameterNameLastXetkCpuDescriptionDir { get; private set; }
            // The name of the parameter, holding the last selected XCP - XETK CPU Type directory.
            public string ParameterNameLastXetkCpuTypeDir { get; private set; }
            // The name of the parameter, holding the last selected XCP - XETK Script Configuration directory.
            public string ParameterNameLastXetkScriptConfigDir { get; private set; }
            // The directory, holding the user files, which were imported from an CCMI file.
            public string UserFilesTempDir { get; private set; }

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="malNode">The context (Logger/System) malNode, from which the menu item was invoked.</param>
            /// <param name="paramLastInput">The name of the parameter, holding the last selected, unspecific (A2L, 
            /// CfgInclude, CCMI) input directory.</param>
            /// <param name="paramLastOutput">The name of the parameter, holding the last selected, unspecific (A2L, 
            /// CfgInclude, CCMI) output directory.</param>
            public ConverterGuiParams(IMalNode malNode, string paramLastInput, string paramLastOutput)
            {
                MalNode = malNode;
                ParameterNameLastInputDir = paramLastInput;
                ParameterNameLastOutputDir = paramLastOutput;
            }

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="malNode">The context (Logger/System) malNode, from which the menu item was invoked.</param>
            /// <param name="currVersion">The current DATALOG version.</param>
            /// <param name="paramLastInput">The name of the parameter, holding the last selected, unspecific (A2L, 
            /// CfgInclude, CCMI) input directory.</param>
            /// <param name="paramLastOutput">The name of the parameter, holding the last selected, unspecific (A2L, 
            /// CfgInclude, CCMI) output directory.</param>
            /// <param name="paramXetkCpuDesc">The name of the parameter, holding the last last selected XCP - XETK CPU 
            /// Description directory.</param>
            /// <param name="paramXetkCpuType">The name of the parameter, holding the last selected XCP - XETK CPU Type 
            /// directory.</param>
            /// <param name="paramXetkScriptConf">The name of the parameter, holding the last selected XCP - XETK Script
            /// Configuration directory.</param>
            /// <param name="userFilesTempDirectory">The directory, which holds the user files, which were imported from
            /// an CCMI file.</param>
            public ConverterGuiParams(IMalNode malNode, DatalogVersion currVersion, string paramLastInput,
                string paramLastOutput, string paramXetkCpuDesc, string paramXetkCpuType, string paramXetkScriptConf,
                string userFilesTempDirectory) : this(malNode, paramLastInput, paramLastOutput)
            {
                CurrentVersion = currVersion;
                ParameterNameLastXetkCpuDescriptionDir = paramXetkCpuDesc;
                ParameterNameLastXetkCpuTypeDir = paramXetkCpuType;
                ParameterNameLastXetkScriptConfigDir = paramXetkScriptConf;
                UserFilesTempDir = userFilesTempDirectory;
            }
        }

        // The "converter is running" - dialog view
        private static IPEScriptEditSyntaxCheckResultsView _resultsView;

        // Separates outputs sent to stderr and stdout
        private const string OutputSeparator =
            "\r\n----------------------------------------------------------------------------------\r\n";

        // The converter executable and its directory
        private static readonly string WorkingDirectory;
        private static readonly string ConverterExe;

        // Standard paths
        private static readonly string IpeDirExport;
        private static readonly string IpeDirImport;

        // FileFilters
        private static readonly FileFilter FileFilterA2L;
        private static readonly FileFilter FileFilterZlib;
        private static readonly FileFilter FileFilterZlibOrPlain;
        private static readonly FileFilter FileFilterZlibOrPlainCcmi;
        private static readonly FileFilter FileFilterPlain;
        private static readonly FileFilter FileFilterXetkCpuDescription;
        private static readonly FileFilter FileFilterXetkCpuType;
        private static readonly FileFilter FileFilterXetkScriptConfig;

        // FileOpen- and SaveParams
        private static readonly IPEDialogHelper.FileOpenParams FileOpenParamsA2L;
        private static readonly IPEDialogHelper.FileOpenParams FileOpenParamsZlib;
        private static readonly IPEDialogHelper.FileOpenParams FileOpenParamsXetkCpuDescription;
        private static readonly IPEDialogHelper.FileOpenParams FileOpenParamsXetkCpuType;
        private static readonly IPEDialogHelper.FileOpenParams FileOpenParamsXetkScriptConfig;
        private static readonly IPEDialogHelper.FileSaveParams FileSaveParamsZlibOrPlain;
        private static readonly IPEDialogHelper.FileSaveParams FileSaveParamsZlibOrPlainCcmi;
        private static readonly IPEDialogHelper.FileSaveParams FileSaveParamsPlain;

        // Prepare FileFilters and FileOpen-/SaveParams
        static A2LConverter()
        {
            ConverterExe = Path.Combine(Helper.GetDataPath(), "A2lToCfgIncludeConverter", "A2lToCfgIncludeConverter.exe");
            WorkingDirectory = Path.GetDirectoryName(ConverterExe);

            // FileFilters
            FileFilterA2L = new FileFilter(new List<FileType> { FileType.A2L });
            FileFilterZlib = new FileFilter(new List<FileType>
                { FileType.ZlibCcmi, FileType.ZlibCfgInclude });
            FileFilterXetkCpuDescription = new FileFilter(new List<FileType> { FileType.XetkCpuDescription });
            FileFilterXetkCpuType = new FileFilter(new List<FileType> { FileType.XetkCpuType });
            FileFilterXetkScriptConfig = new FileFilter(new List<FileType> { FileType.XetkScriptConfig });
            FileFilterZlibOrPlain = new FileFilter(new List<FileType>
            {
                FileType.ZlibCcmi, FileType.ZlibCfgInclude, FileType.PlainCcmi, FileType.PlainCfgInclude
            });
            FileFilterZlibOrPlainCcmi = new FileFilter(new List<FileType> { FileType.ZlibCcmi, FileType.PlainCcmi });
            FileFilterPlain = new FileFilter(new List<FileType> { FileType.PlainCcmi, FileType.PlainCfgInclude });

            // Some standard paths for export/import
            IpeDirExport = ApplicationSettings.GetUserDataDirectory("Export");
            IpeDirImport = ApplicationSettings.GetUserDataDirectory("Import");

            // Init FileOpenParams
            FileOpenParamsA2L = new IPEDialogHelper.FileOpenParams(IpeDirImport, FileFilterA2L.Filter, 0, false, true);
            FileOpenParamsZlib = new IPEDialogHelper.FileOpenParams(IpeDirImport, FileFilterZlib.Filter, 0, false, true);
            FileOpenParamsXetkCpuDescription =
                new IPEDialogHelper.FileOpenParams(IpeDirImport, FileFilterXetkCpuDescription.Filter, 0, false, true);
            FileOpenParamsXetkCpuType =
                new IPEDialogHelper.FileOpenParams(IpeDirImport, FileFilterXetkCpuType.Filter, 0, false, true);
            FileOpenParamsXetkScriptConfig =
                new IPEDialogHelper.FileOpenParams(IpeDirImport, FileFilterXetkScriptConfig.Filter, 0, false, true);

            // Init FileSaveParams
            FileSaveParamsZlibOrPlain = new IPEDialogHelper.FileSaveParams(IpeDirExport, FileFilterZlibOrPlain.Filter, 0, "");
            FileSaveParamsZlibOrPlainCcmi =
                new IPEDialogHelper.FileSaveParams(IpeDirExport, FileFilterZlibOrPlainCcmi.Filter, 0, "");
            FileSaveParamsPlain = new IPEDialogHelper.FileSaveParams(IpeDirExport, FileFilterPlain.Filter, 0, "");
        }

        /// <summary>
        /// Returns true, if A2LConverter.exe exists in the expected directory, which is not the case, when running on 
        /// (Virtual)SPC.
        /// </summary>
        public static bool IsConverterAvailable
        {
            get { return File.Exists(ConverterExe); }
        }

        /// <summary>
        /// Calls IPEDialogHelper.AskForFileAndType() with given settings and returns the result.
        /// </summary>
        /// <param name="dialogParams">The dialog params object. The params 'InitialDirectory', 'InitialFilterIndex' 
        /// and optionally FileSaveParams.DefaultFileName are set inside this method. Make sure, you pass the right 
        /// type (OpenFile/SaveFile).</param>
        /// <param name="malNode">Current systemContext malNode, stores the last user selections in parameters.</param>
        /// <param name="parameterNameInitalDir">The name of the parameter, where the last user selected directory
        /// can be restored from.</param>
        /// <param name="initialFilterIndex">The initial index of the file filter. Optional, default is 0.</param>
        /// <param name="defaultFileName">Default file name of a save file dialog.</param>
        /// <returns>Returns the result of the AskForFileName call.</returns>
        [ExcludeFromCodeCoverage]
        private static Tuple<int, string> AskForFileAndType(IPEDialogHelper.BaseFileExplorerDialogParams dialogParams, 
            IMalNode malNode, string parameterNameInitalDir, int initialFilterIndex = 0, string defaultFileName = "")
        {
            // Get previously selected directory. 
            var strDirectory = malNode.ReadParameterValue(parameterNameInitalDir, string.Empty).ToString();
            // Use standard IPE path, if there were no previous selections
            var initialDir = string.IsNullOrEmpty(strDirectory) ? IpeDirImport : strDirectory;

            var existingDir = FileOpenParamsA2L.InitialDirectory;
            dialogParams.InitialDirectory = initialDir;

            var existingFilterIndex = dialogParams.InitialFilterIndex;
            dialogParams.InitialFilterIndex = initialFilterIndex;

            var fileSave = dialogParams as IPEDialogHelper.FileSaveParams;
            var existingFileName = string.Empty;

            if (fileSave != null)
            {
                existingFileName = fileSave.DefaultFileName;
                fileSave.DefaultFileName = defaultFileName;
            }

            // Show file dialog, as wanted
            var ret = IPEDialogHelper.AskForFileAndType(dialogParams);
            // Restore SUT params
            if (ret == null || string.IsNullOrEmpty(ret.Item2))
            {
                dialogParams.InitialDirectory = existingDir;
                dialogParams.InitialFilterIndex = existingFilterIndex;

                if (fileSave != null)
                {
                    // Restore Default File Name
                    fileSave.DefaultFileName = existingFileName;
                }

                return new Tuple<int, string>(-1, string.Empty);
            }

            // Store user selection
            malNode.WriteParameterValue(parameterNameInitalDir, Path.GetDirectoryName(ret.Item2));

            return ret;
        }

        /// <summary>
        /// Calls AskForFileAndType() and returns only the file name (different to AskForFileAndType(), which returns 
        /// also the selected file type).
        /// </summary>
        /// <param name="dialogParams">See also AskForFileAndType()</param>
        /// <param name="malNode">See also AskForFileAndType()</param>
        /// <param name="parameterNameInitalDir">See also AskForFileAndType()</param>
        /// <param name="initialFilterIndex">See also AskForFileAndType()</param>
        /// <param name="defaultFileName">See also AskForFileAndType()</param>
        /// <returns>The element Item2 of the return value of AskForFileAndType() call.</returns>
        [ExcludeFromCodeCoverage]
        private static string AskForFile (IPEDialogHelper.BaseFileExplorerDialogParams dialogParams, IMalNode malNode, 
            string parameterNameInitalDir, int initialFilterIndex = 0, string defaultFileName = "")
        {
            return AskForFileAndType(dialogParams, malNode, parameterNameInitalDir, initialFilterIndex, 
                defaultFileName).Item2;
        }

        /// <summary>
        /// Convert an .a2l to a CfgInclude or CCMI.
        /// </summary>
        /// <param name="convertParams">The parameter struct.</param>
        /// <returns>The result of the convert operation.</returns>
        [ExcludeFromCodeCoverage]
        public static A2LConverterResult ConvertA2LToCfgInclude (ConverterGuiParams convertParams)
        {
            // Sanity check valid system malNode
            if (convertParams.MalNode == null)
            {
                return GetEmptyResult(A2LConverterCommand.Convert);
            }

            // Sanity check valid context - handling for DatalogSystem
            var ecu = convertParams.MalNode.Extension as Ecu;
            if (ecu == null)
            {
                return GetEmptyResult(A2LConverterCommand.Convert);
            }

            // Get input file
            var inputFile = AskForFile(FileOpenParamsA2L, convertParams.MalNode, convertParams.ParameterNameLastInputDir);
            if (string.IsNullOrEmpty(inputFile))
            {
                return GetEmptyResult(A2LConverterCommand.Convert);
            }

            // This list holds the optionally imported xetk-cfg files, which have to be converted including the 
            // a2l/hex and dev into the CCMI.
            var xetkConfigFiles = new List<string>();

            // Get the XCP protocol extension. If a script has been loaded, try to convert it.
            EcuProtocolXcp xcpExt = null;
            var protocol =
                convertParams.MalNode.ChildMalNodeList.Find(x => x.Extension is EcuProtocolXcp);
            if (protocol != null)
            {
                xcpExt = protocol.Extension as EcuProtocolXcp;
            }

            if (LoggerObject.RegistryOption_XetkBinaryScriptSupported && xcpExt != null &&
                !string.IsNullOrEmpty(xcpExt.XetkScriptFile))
            {
                using (var dlg = IPEDialogHelper.GetXetkSelectionDialog(xcpExt.GetXetkSelectionsForDialog()))
                {
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        // Get the selection details from the dlg.
                        var xetkSelections = IPEDialogHelper.GetXetkParametersFromDialog(dlg);

                        // Also get the infos about the changed warnings
                        var warnings = dlg.CheckDialogContents();

                        // DL3 supports max. 3 CPUs
                        for (var i = 0; i < 3 && i < xetkSelections.Count; i++)
                        {
                            // Combine the rarely used triple into a list
                            var files = new List<string>();
                            if (!string.IsNullOrEmpty(xetkSelections[i].CpuDescriptionXml) &&
                                !string.IsNullOrEmpty(xetkSelections[i].CpuTypeXml) &&
                                !string.IsNullOrEmpty(xetkSelections[i].XetkCfg))
                            {
                                files.Add(xetkSelections[i].CpuDescriptionXml);
                                files.Add(xetkSelections[i].CpuTypeXml);
                                files.Add(xetkSelections[i].XetkCfg);
                            }

                            for (var j = 0; j < files.Count; j++)
                            {
                                // Sanity check file existence
                                if (File.Exists(files[j]))
                                {
                                    // Get the new uniquified name including version information
                                    var fileNew = xcpExt.GetSanitizedFilename(files[j], null,
                                        xetkSelections[i].DeviceName, false, false);

                                    if (string.IsNullOrEmpty(fileNew))
                                    {
                                        return GetEmptyResult(A2LConverterCommand.Convert);
                                    }

                                    // Copy the original file to a temporary file, which will then be packaged.
                                    fileNew = convertParams.UserFilesTempDir + Path.DirectorySeparatorChar + fileNew;
                                    File.Copy(files[j], fileNew);

                                    // Store their paths for a later converter operation
                                    xetkConfigFiles.Add(fileNew);
                                }
                            }
                        }

                        xcpExt.RemoveXetkPreviousWarnings();

                        foreach (var warning in warnings)
                        {
                            xcpExt.ManageWarningStatus(warning.Key, warning.Value, true);
                        }

                        // Warnings are actually checked by LoggerObject.StatusDispatcher() in the next idle
                        // time handler entry.
                        xcpExt.CheckXetkFileConflicts();
                    }
                }
            }

            // Get output format information
            var fileSaveParams = FileSaveParamsZlibOrPlain;
            var fileFilters = FileFilterZlibOrPlain;

            // If there are associated files, prefer to produce a CCMI.
            if (xetkConfigFiles.Count > 0)
            {
                fileSaveParams = FileSaveParamsZlibOrPlainCcmi;
                fileFilters = FileFilterZlibOrPlainCcmi;
            }

            // Suggest input file name as proposal for output file name
            var defaultFileName = Path.GetFileNameWithoutExtension(inputFile);
            var outputSelection = AskForFileAndType(fileSaveParams, convertParams.MalNode, 
                convertParams.ParameterNameLastOutputDir, 0, defaultFileName);

            if (outputSelection == null || string.IsNullOrEmpty(outputSelection.Item2))
            {
                // Cancel, user did not select an output file.
                return GetEmptyResult(A2LConverterCommand.Convert);
            }

            var outputType = fileFilters.GetTypeAtFilterIndex(outputSelection.Item1);

            // Convert a2l
            return ConvertA2LToCfgInclude(convertParams.MalNode, convertParams.CurrentVersion, inputFile, 
                outputSelection.Item2, outputType, xetkConfigFiles, false);
        }

        /// <summary>
        /// Call A2LConverter.exe with given params to convert an .a2l into a .cfginclude or CCMI.
        /// A malNode, which points to a valid Ecu, must be passed.
        /// </summary>
        /// <param name="malNode">The mal Node, which the a2l was read from.</param>
        /// <param name="currVersion">The current DATALOG version.</param>
        /// <param name="inputFile">The input a2l file.</param>
        /// <param name="outputFile">The resulting output file.</param>
        /// <param name="outputType">The spcified output file type.</param>
        /// <param name="xetkConfigFiles">If supported by registry, the paths to the 
        /// xetk config files, which are to be packaged in the CCMI output file.</param>
        /// <param name="suppressDialogs">Flag, whether the call to the a2l-converter will suppress the results dialog.
        /// </param>
        /// <param name="overrideVersion">The min-supported MC version may be overridden.</param>
        /// <returns>The result of the convert operation.</returns>
        public static A2LConverterResult ConvertA2LToCfgInclude (IMalNode malNode, DatalogVersion currVersion, 
            string inputFile, string outputFile, FileType outputType, 
            List<string> xetkConfigFiles, bool suppressDialogs, string overrideVersion = "")
        {
            if (string.IsNullOrEmpty(inputFile) || !File.Exists(inputFile))
            {
                return GetEmptyResult(A2LConverterCommand.Convert);
            }

            if (string.IsNullOrEmpty(outputFile))
            {
                return GetEmptyResult(A2LConverterCommand.Convert);
            }

            if (outputType == FileType.Unknown)
            {
                return GetEmptyResult(A2LConverterCommand.Convert);
            }

            // Try to use Ecu's name
            var containerName = malNode.Name;

            // Build command options
            var optOutputFormat = " -i";
            // Some arguments are only required, if output is compressed.
            if (outputType == FileType.ZlibCfgInclude || outputType == FileType.ZlibCcmi)
            {
                optOutputFormat = " -z";
            }

            // If output is CCMI, the converter still needs a path for a temporarily generated cfginclude.
            var actualOutputFile = outputFile;
            if (outputType == FileType.PlainCcmi || outputType == FileType.ZlibCcmi)
            {
                var fileName = Path.GetFileName(outputFile);
                var fileNameCfgInclude = Path.GetFileNameWithoutExtension(outputFile) + ".cfginclude";
                actualOutputFile = outputFile.Replace(fileName, fileNameCfgInclude);
                if (string.IsNullOrEmpty(actualOutputFile))
                {
                    return GetEmptyResult(A2LConverterCommand.Convert);
                }
            }

            var optContainerName = !string.IsNullOrEmpty(containerName)
                ? $" -n \"{containerName.Replace("\"", "\\\"")}\"" : string.Empty;
            var optVersion = " -l " + CreateCompatibleVersionString(currVersion, overrideVersion);
            
            var ret = StartA2LConverter(
                new StartConverterParams($"convert \"{inputFile}\" \"{actualOutputFile}\"{optOutputFormat}{optContainerName}{optVersion}",
                    A2LConverterCommand.Convert, suppressDialogs));

            // Check converter result
            if (ret.ExitCode != 0)
            {
                return ret;
            }

            // Is CCMI required?
            if (outputType == FileType.PlainCcmi || outputType == FileType.ZlibCcmi)
            {
                // When calling the CcmiWriter, a list of INCLUDEs/SourceFiles User Selection must be passed.
                // If the calling code is aware of the import from a CCMI, and the dat user files were removed by the
                // a2l/hex/dev to cfginclude conversion, these user files may also be passed as constructor param.
                // These are transformed into XCP - XETK CPU Description / Type / Script Configuration settings 
                // (as intended) and (for CPU description / type) flagged as "to zip".
                // This code also catches the case, when no user files are contained in the a2l/hex/dev to cfg, or 
                // supported by the registry, which will use blank a2l - as received from the converter directly.
                var userFiles = new List<Tuple<string, string>>();

                // Get (suggested) unique_name using ED (EPK) as hint.
                var xcpNode = malNode.ChildMalNodeList.Find(x => x.Extension is EcuProtocolXcp);
                if (xcpNode != null)
                {
                    var xp = xcpNode.Extension as EcuProtocolXcp;
                    if (xp != null)
                    {
                        var unique_name = ((IMalEcu)xp.StationNode).Epk;

                        // Read and parse the XCP - XETK CPU Description / Type / Script Configuration settings, 
                        // if present (have been imported). If A2L_FILENAME is present in EPK, always overwrite 
                        // existing/unspecified unique_name with that one.
                        var linesCfg = File.ReadLines(actualOutputFile).ToList();
                        for (var i = 0; i < linesCfg.Count; i++)
                        {
                            linesCfg[i] = linesCfg[i].Trim();
                        }

                        var versionString =
                            linesCfg.Find(x => x.StartsWith("version='") && x.EndsWith("'"));
                        if (!string.IsNullOrEmpty(versionString))
                        {
                            unique_name = versionString.Substring(9, versionString.Length - 10);
                        }

                        // Sanitize / overwrite values with the ones from the editor (importing - obviously - did not 
                        // write them)
                        foreach (var config in xetkConfigFiles)
                        {
                            var uName = xp.GetSanitizedFilename(config, unique_name, null, true, true);
                            if (!string.IsNullOrEmpty(uName))
                            {
                                userFiles.Add(new Tuple<string, string>(config, uName));
                            }
                        }
                    }
                }

                // A created export should change the Export date/time param of a CCMi-Writer created CCMI, whereas 
                // this should not be the case, if files are created from other export paths.
                ((Logger)malNode.MalSystem.Extension).UpdateExportDateTime();

                var ccmi =
                    new CcmiWriter(malNode.MalSystem, null, actualOutputFile, userFiles);
                ccmi.ExportConfiguration(outputFile);
            }

            return ret;
        }

        /// <summary>
        /// Call A2LConverter.exe with given params to decompress a .cfginclude or CCMI.
        /// </summary>
        /// <param name="decompressParams">The parameter struct.</param>
        /// <returns>The result of the decompress operation.</returns>
        [ExcludeFromCodeCoverage]
        public static A2LConverterResult DecompressCfgInclude (ConverterGuiParams decompressParams)
        {
            // Get input file
            var inputSelection = AskForFileAndType(FileOpenParamsZlib, decompressParams.MalNode, 
                decompressParams.ParameterNameLastInputDir);
            if (inputSelection == null || string.IsNullOrEmpty(inputSelection.Item2))
            {
                return GetEmptyResult(A2LConverterCommand.Decompress);
            }

            var inputType = FileFilterZlib.GetTypeAtFilterIndex(inputSelection.Item1);
            var previousIndex = FileFilterPlain.GetFilterIndexOfOppositeCompressionType(inputType);
            var outputSelection = AskForFileAndType(FileSaveParamsPlain, decompressParams.MalNode, 
                decompressParams.ParameterNameLastOutputDir, previousIndex);
            if (outputSelection == null || string.IsNullOrEmpty(outputSelection.Item2))
            {
                // Cancel, user did not select an output file.
                return GetEmptyResult(A2LConverterCommand.Decompress);
            }

            var outputType = FileFilterPlain.GetTypeAtFilterIndex(outputSelection.Item1);

            return DecompressCfgInclude(decompressParams.MalNode, inputSelection.Item2, outputSelection.Item2,
                false, inputType, outputType);
        }

        /// <summary>
        /// Call A2LConverter.exe with given params to decompress a .cfginclude or CCMI.
        /// Either an malNode, which point to a valid Ecu or none, must be passed.
        /// </summary>
        /// <param name="malNode">The mal Node, where the import was triggered. Optional; a CCMI output needs it.</param>
        /// <param name="inputFile">The input file.</param>
        /// <param name="outputFile">The resulting output file.</param>
        /// <param name="suppressDialogs">Flag, whether the call to the a2l-converter will suppress the results dialog.
        /// </param>
        /// <param name="inputType">The input file type.</param>
        /// <param name="outputType">The output file type.</param>
        /// <returns>The result of the decompress operation.</returns>
        public static A2LConverterResult DecompressCfgInclude (
            IMalNode malNode, string inputFile, string outputFile, bool suppressDialogs,
            FileType inputType, FileType outputType)
        {

            if (string.IsNullOrEmpty(inputFile) || !File.Exists(inputFile))
            {
                return GetEmptyResult(A2LConverterCommand.Decompress);
            }

            if (string.IsNullOrEmpty(outputFile))
            {
                return GetEmptyResult(A2LConverterCommand.Decompress);
            }

            if (inputType == FileType.Unknown || outputType == FileType.Unknown || (outputType == FileType.PlainCcmi && malNode == null))
            {
                return GetEmptyResult(A2LConverterCommand.Decompress);
            }

            // If output is CCMI, the cfginclude must be decompressed
            var actualOutputFile = outputFile;
            if (outputType == FileType.PlainCcmi)
            {
                var fileName = Path.GetFileName(outputFile);
                var fileNameCfgInclude = Path.GetFileNameWithoutExtension(outputFile) + ".cfginclude";
                actualOutputFile = outputFile.Replace(fileName, fileNameCfgInclude);
                if (string.IsNullOrEmpty(actualOutputFile))
                {
                    return GetEmptyResult(A2LConverterCommand.Convert);
                }
            }

            var actualInputFile = inputFile;
            DataLogContainerReader ccmiReader = null;
            if (inputType == FileType.ZlibCcmi)
            {
                // If inputFile was an CCMI, some files may have been removed in the destination directory.
                ccmiReader = new DataLogContainerReader();
                ccmiReader.Import(inputFile);
                actualInputFile = ccmiReader.GetCfgincludeFilePath();
                if (string.IsNullOrEmpty(actualInputFile))
                {
                    return GetEmptyResult(A2LConverterCommand.Decompress);
                }
            }    

            var ret = StartA2LConverter(
                new StartConverterParams($"decompress \"{actualInputFile}\" \"{actualOutputFile}\"",
                    A2LConverterCommand.Decompress, suppressDialogs));

            // Check converter result 
            if (ret.ExitCode != 0)
            {
                return ret;
            }

            if (outputType == FileType.PlainCcmi)
            {
                // When calling the CcmiWriter, a list of INCLUDEs/SourceFiles User Selection must be passed.
                // If the calling code is aware of the import from a CCMI, and the dat user files were removed by the
                // a2l/hex/dev to cfginclude conversion, these user files may also be passed as constructor param.
                // These are transformed into XCP - XETK CPU Description / Type / Script Configuration settings 
                // (as intended) and (for CPU description / type) flagged as "to zip".
                // This code also catches the case, when no user files are contained in the a2l/hex/dev to cfginclude
                // or CCMI, which will use parsed a2l - as received from the converter directly.
                var userFiles = new List<Tuple<string, string>>();

                if (ccmiReader != null)
                {
                    userFiles.AddRange(ccmiReader.GetUserFiles().Select(@file => new Tuple<string, string>(@file, 
                        Path.GetFileName(@file))));
                }

                // A created export should change the Export date/time param of a CCMi-Writer created CCMI, whereas 
                // this should not be the case, if files are created from other export paths.
                ((Logger)malNode.MalSystem.Extension).UpdateExportDateTime();

                var ccmi =
                    new CcmiWriter(malNode.MalSystem, ccmiReader, actualOutputFile, userFiles);
                ccmi.ExportConfiguration(outputFile);
            }

            return ret;
        }

        /// <summary>
        /// Compare two given .a2l files, displaying differences.
        /// </summary>
        /// <param name="compareParams"></param>
        /// <returns>The result of the compare operation.</returns>
        [ExcludeFromCodeCoverage]
        public static A2LConverterResult CompareA2Ls (ConverterGuiParams compareParams)
        {
            // Get input & compare A2L filenames
            // Note: it is intended behavior to reuse FileOpenParamsA2L
            var file1 = AskForFile(FileOpenParamsA2L, compareParams.MalNode, compareParams.ParameterNameLastInputDir);
            if (string.IsNullOrEmpty(file1))
            {
                return GetEmptyResult(A2LConverterCommand.Compare);
            }
            // Note: it is intended behavior to reuse FileOpenParamsA2L
            var file2 = AskForFile(FileOpenParamsA2L, compareParams.MalNode,
                compareParams.ParameterNameLastOutputDir);
            if (string.IsNullOrEmpty(file1))
            {
                return GetEmptyResult(A2LConverterCommand.Compare);
            }

            return CompareA2Ls(file1, file2, false);
        }

        /// <summary>
        /// Compare two given .a2l files, displaying differences.
        /// </summary>
        /// <param name="file1">The first input file.</param>
        /// <param name="file2">The second input file.</param>
        /// <param name="suppressDialogs">Flag, whether the call to the a2l-converter will suppress the results dialog.
        /// </param>
        /// <returns>The result of the compare operation.</returns>
        public static A2LConverterResult CompareA2Ls (string file1, string file2, bool suppressDialogs)
        {
            if (string.IsNullOrEmpty(file1) || !File.Exists(file1))
            {
                return GetEmptyResult(A2LConverterCommand.Compare);
            }

            if (string.IsNullOrEmpty(file2) || !File.Exists(file2))
            {
                return GetEmptyResult(A2LConverterCommand.Compare);
            }

            return StartA2LConverter(
                new StartConverterParams($"compare \"{file1}\" \"{file2}\" -v",
                    A2LConverterCommand.Compare, suppressDialogs));
        }

        /// <summary>
        /// Returns a string, which represent the minimum CfgIncludeChecker version, which a generated CCMI requires
        /// in order to import it without blocking warnings.
        /// </summary>
        /// <param name="version">The current DATALOG version.</param>
        /// <param name="overrideMinVersion">The min-supported version date as passed to the A2L Converter 
        /// executable. Optional: if not passed, it will equal to the min-supported version of the calling code.
        /// </param>
        /// <returns>The CfgIncludeChecker version string.</returns>
        public static string CreateCompatibleVersionString(DatalogVersion version, 
            string overrideMinVersion = "")
        {
            // If registry supports it, min-supported version date can be overridden. 
            // In general, unknown DATALOG major an minor releases are supported by CfgIncludeChecker on better 
            // effort basis only.
            var minSupportedVersion = version.Major == 2018 ? "2018.10.10" : "2019.06.2";
            if (!string.IsNullOrEmpty(overrideMinVersion))
            {
                minSupportedVersion = overrideMinVersion;
            }

            return $"dataLog+{minSupportedVersion}-{version.Major}.{version.Minor:00}.{99:00}";
        }

        /// <summary>
        /// Returns an empty A2LConverterResult.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <returns>Empty A2LConverterResult</returns>
        [ExcludeFromCodeCoverage]
        private static A2LConverterResult GetEmptyResult(A2LConverterCommand command)
        {
            return new A2LConverterResult(command, -1, string.Empty, "");
        }

        /// <summary>
        /// Creates a LogViewer result list with some line breaks to separate stderr and key converter information. 
        /// Returns null, if no converter output was given by parameters.
        /// </summary>
        /// <param name="output">The converter's output (stdout).</param>
        /// <param name="error">The converter's errors (stderr).</param>
        /// <returns></returns>
        [ExcludeFromCodeCoverage]
        private static List<IScriptEditSyntaxCheckResult> CreateResults(string output, string error)
        {
            var results = new List<IScriptEditSyntaxCheckResult>();
            if (!string.IsNullOrEmpty(error))
            {
                results.Add(new IPEScriptEditSyntaxCheckResult { Line = -1, Message = error });
                results.Add(new IPEScriptEditSyntaxCheckResult { Line = -1, Message = OutputSeparator });
            }
            if (!string.IsNullOrEmpty(output))
            {
                results.Add(new IPEScriptEditSyntaxCheckResult { Line = -1, Message = output });
            }

            return results.Count > 0 ? results : null;
        }

        /// <summary>
        /// Initialize the singleton "converter is running" - dialog.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private static void InitResultsView()
        {
            var form = new IPEScriptEditSyntaxCheckResultsForm();
            _resultsView = form.ResultsView;

            // Handle closing
            form.FormClosing += delegate (object sender, FormClosingEventArgs args)
            {
                if (args == null)
                {
                    _resultsView = null;
                    return;
                }

                if (args.CloseReason == CloseReason.UserClosing)
                {
                    args.Cancel = true;
                    form.Hide();
                }
            };
        }

        /// <summary>
        /// Display results and return immediately.
        /// </summary>
        /// <param name="results">The results to show.</param>
        /// <param name="formCaption">The window caption.</param>
        [ExcludeFromCodeCoverage]
        private static void ShowResultsView(List<IScriptEditSyntaxCheckResult> results, string formCaption)
        {
            if (results == null)
            {
                return;
            }

            if (_resultsView == null)
            {
                InitResultsView();
            }

            if (_resultsView == null)
            {
                return;
            }

            // Get the form to hide/show
            var form = _resultsView.FindForm();
            if (form == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(formCaption))
            {
                // Possible standard caption
                formCaption = "IPEmotion";
            }

            form.Text = formCaption;

            _resultsView.UpdateResultsView(results);

            if (results.Count == 0)
            {
                if (form.Visible)
                {
                    form.Hide();
                }

                return;
            }

            if (!form.Visible)
            {
                // fire and forget
                form.Show(FileOpenParamsA2L.Owner);
            }
        }

        /// <summary>
        /// Starts the A2LConverter.exe. Handles results window and returns processing result.
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns>The converter's result.</returns>
        private static A2LConverterResult StartA2LConverter(StartConverterParams parameters)
        {
            // concatenates StdOut and StdErr and is used to generate ComparisonInfo
            var output = "";
            var errorCode = -1;

            try
            {
                // Use a process to be able to handle StdErr and StdOut
                var process = new Process
                {
                    StartInfo =
                    {
                        WorkingDirectory = WorkingDirectory,
                        FileName = ConverterExe,
                        Arguments = parameters.Arguments,
                        CreateNoWindow = true,
                        WindowStyle = ProcessWindowStyle.Hidden,
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true
                    },
                };

                process.Start();
                var stdout = process.StandardOutput.ReadToEnd();
                var stderr = process.StandardError.ReadToEnd();
                if (!string.IsNullOrEmpty(stderr))
                {
                    output = stderr + OutputSeparator;
                }

                output += stdout;

                process.WaitForExit();
                errorCode = process.ExitCode;

                // SUT hook: don't show results window probably, but return error code directly 
                // after command has been run.
                if (!parameters.SuppressDialogs)
                {
                    if (parameters.Command == A2LConverterCommand.Compare ||
                        !string.IsNullOrEmpty(stderr) || stdout.Contains("Warning") || stdout.Contains("Error"))
                    {
                        ShowResultsView(CreateResults(stdout, stderr), parameters.DialogCaption);
                    }
                }
            }
            catch (Exception ex)
            {
                return new A2LConverterResult(parameters.Command, errorCode, ex.Message, output);
            }

            // Return info 
            string commandString;
            switch (parameters.Command)
            {
                case A2LConverterCommand.Convert:
                    commandString = EldeLio.Configuration.Properties.Resources.A2LConverter_Convert_Done;
                    break;
                case A2LConverterCommand.Compare:
                    commandString = EldeLio.Configuration.Properties.Resources.A2LConverter_Compare_Done;
                    break;
                case A2LConverterCommand.Decompress:
                    commandString = EldeLio.Configuration.Properties.Resources.A2LConverter_Decompress_Done;
                    break;
                default:
                    commandString = string.Empty;
                    break;
            }

            return new A2LConverterResult(parameters.Command, errorCode, commandString, output);
        }
    }
}
