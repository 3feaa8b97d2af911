/*
 * Manages an ECU node's A2L description file and A2L converter commands. OnImportPreparing is
 * hooked to the node's ImportPreparing event after user creation and after load, and unhooked on
 * delete. Before an import it saves the current SourcePath, then chooses where the A2L file is
 * read from: it keeps the reference path, or uses the folder of an updated external file under the
 * connector, or uses the database folder of the datalog container. RestoreSourcePath writes the
 * saved path back. The converter entry points all pass their results to HandleA2LConverterResult,
 * which adds status text or logs errors on the node.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System.Collections.Generic;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using EldeLio.Configuration.HelperClasses;

namespace EldeLio
{
    public class Ecu : LoggerObject, ISupportSubConfig
    {
        /// <summary>
        /// SourcePath as it stood when OnImportPreparing began, before any redirection. It stays
        /// null until the first import preparation, and RestoreSourcePath does nothing while it is
        /// null or empty.
        /// </summary>
        private string _SourcePath;

        [ExcludeFromCodeCoverage]
        public override void InitAfterUserCreate()
        {
            ((IMalEcu)MalNode).ImportPreparing += OnImportPreparing;
            // The import handler is attached before the children are initialized, so the node is
            // already listening when child setup runs.
            InitAfterUserCreateForChildren();
        }

        public override void CleanupBeforeUserDelete()
        {
            // Children are cleaned up first. The handler is then detached so that a deleted ECU no
            // longer reacts to imports. Finally this node is passed to
            // Connector.RemoveEcuFromExternalFiles.
            CleanupBeforeUserDeleteForChildren();

            //remove the event handler
            ((IMalEcu)MalNode).ImportPreparing -= OnImportPreparing;

            Connector.RemoveEcuFromExternalFiles(this.MalNode);
        }

        public override void InitAfterLoad()
        {
            ((IMalEcu)MalNode).ImportPreparing += OnImportPreparing;
            // Loaded ECUs subscribe here, because InitAfterUserCreate runs only for ECUs the user
            // creates.
            base.InitAfterLoad();
        }

        /// <summary>
        /// Get all ECUs that use the given file name as A2LFile.
        /// </summary>
        /// <param name="node">The node to search.</param>
        /// <param name="fileName">The full path + name + '.' + extension.</param>
        /// <returns>The list of MalNodes that use this file.</returns>
        public static List<IMalNode> GetEcusForFileName(IMalNode node, string fileName)
        {
            // Only the file name part is compared with A2LFile. For example, "C:\db\engine.a2l"
            // becomes "engine.a2l", so an ECU whose A2L file sits in another folder still matches.
            string baseFileName = Path.GetFileName(fileName);
            // Only the children are tested, not the given node itself.
            List<IMalNode> usingEcus = node.ChildMalNodeList
                                           .Where(b => b is IMalEcu)
                                           .Where(y => ((IMalEcu)y).A2LFile == baseFileName)
                                           .ToList();

            // The search stops at the first level that has matches and returns all of them.
            // Matching ECUs deeper down, or in later sibling subtrees, are not added.
            if (usingEcus.Count > 0)
            {
                return usingEcus;
            }

            // Depth-first over the children in list order. The first non-empty result from a
            // subtree wins.
            foreach (IMalNode child in node.ChildMalNodeList)
            {
                var result = GetEcusForFileName(child, fileName);
                if (result != null && result.Count > 0)
                {
                    return result;
                }
            }

            // The method returns null, not an empty list, when nothing in the tree matches, so
            // callers must check for null.
            return null;
        }

        [ExcludeFromCodeCoverage]
        private bool ApplyUpdatedFileIfNeeded()
        {
            // The external files are looked up on the nearest IMalConnector ancestor. If there is
            // none, the method returns false and SourcePath is left unchanged.
            IMalNode connectorNode = this.MalNode.GetAncestorOfType(typeof(IMalConnector));

            if (connectorNode == null) return false;

            var extFilesNode = connectorNode.ChildMalNodeList.Find(x => x.TypeName == "ExternalFiles");

            if (extFilesNode == null) return false;

            var allFileNodes = extFilesNode.ChildMalNodeList.Where(x => x.Extension is ExternalFile).ToList();
            char directorySep = Path.DirectorySeparatorChar;
            // The leading separator makes the match cover the whole file name. With A2LFile
            // "engine.a2l", "C:\x\engine.a2l" matches but "C:\x\myengine.a2l" does not.
            string separatorFileName = (directorySep).ToString() + ((IMalEcu)this.MalNode).A2LFile;
            // Only files flagged FileUpdated count. Find returns the first such file in child
            // order.
            IMalNode updatedFileNode = allFileNodes.Find(f => ((ExternalFile)f.Extension).FileLocation.EndsWith(separatorFileName) && ((ExternalFile)f.Extension).FileUpdated);

            if (updatedFileNode == null) return false;

            ((IMalEcu)MalNode).SourcePath = Path.GetDirectoryName(((ExternalFile)updatedFileNode.Extension).FileLocation);

            // The method returns true only after SourcePath has been pointed at the updated file's
            // directory.
            return true;
        }

        /// <summary>
        /// Handler for the DDB source path change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        [ExcludeFromCodeCoverage]
        public void OnImportPreparing(object sender, ImportPreparingEventArgs args)
        {
            // Captured on every call, before any branch changes SourcePath, so RestoreSourcePath
            // can undo whichever redirection follows.
            _SourcePath = ((IMalEcu)MalNode).SourcePath;

            // Do not mess with paths if file exists in reference paths
            if (Option_PreferredDatabaseFiles == PreferredAdditionalFiles.Reference &&
                File.Exists(Path.Combine(((IMalEcu)MalNode).SourcePath, ((IMalEcu)MalNode).A2LFile)))
            {
                return;
            }

            // An updated external file takes priority over the datalog container paths.
            if (ApplyUpdatedFileIfNeeded())
            {
                return;
            }

            # region Now handle paths in datalog container
            // The workspace CCMC file is tried first. If there is none, the first container reader
            // file is used. If no reader exists either, SourcePath stays as it is.
            var fileName = GetCurrentWorkspaceFileName(WorkspaceFileType.CCMC);
            if (string.IsNullOrEmpty(fileName))
            {
                var readers = ((DatalogConfiguration)MalNode.MalConfiguration.Extension).GetContainerReaderFileNames();
                if (readers.Length == 0) return;
                fileName = readers[0];
            }

            var logger = (Logger)this.MalNode.MalSystem.Extension;
            var dataLogWriterReader = logger.GetDataLogContainerReader(fileName);
            // If the logger has no reader for that container file, SourcePath is left unchanged.
            if (dataLogWriterReader == null) return;

            // The path is redirected only if the A2L file really exists in the container's
            // database folder.
            if (!File.Exists(Path.Combine(dataLogWriterReader.GetPathDatabase, ((IMalEcu)MalNode).A2LFile))) return;

            // Collects every Ecu node that sits directly under an ECU, LIN ECU or FlexRay ECU
            // configuration node of the ConnectorBusCore ancestor and has the same A2LFile and
            // SourcePath as this node. This node is included when it sits under one of those
            // configuration nodes.
            var list = this.GetAncestorWithExtensionType(typeof(ConnectorBusCore))
                           .ChildMalNodeList.Where(
                               x =>
                                   x.Extension is EcuConfiguration || x.Extension is LinEcuConfiguration ||
                                   x.Extension is FlexRayEcuConfiguration).SelectMany(y => y.ChildMalNodeList).
                           Where(z => z.Extension is Ecu).Where(
                               x =>
                                   ((IMalEcu)x).A2LFile == ((IMalEcu)MalNode).A2LFile &&
                                   ((IMalEcu)x).SourcePath == ((IMalEcu)MalNode).SourcePath).ToList();

            // All ECUs that share the file are redirected together, so they keep reading the same
            // description file.
            foreach (var e in list)
            {
                ((IMalEcu)e).SourcePath = dataLogWriterReader.GetPathDatabase;

            }
            #endregion
        }

        [ExcludeFromCodeCoverage]
        public void RestoreSourcePath()
        {
            // The node is written only when a path was saved and it differs from the current one.
            if (!string.IsNullOrEmpty(_SourcePath))
            {
                if (((IMalEcu)MalNode).SourcePath != _SourcePath)
                {
                    ((IMalEcu)MalNode).SourcePath = _SourcePath;
                }
            }
        }

        public bool EnableA2LConverterFunctions
        {
            get
            {
                // Both conditions must hold: the converter is available, and the node has a CCP or
                // XCP protocol child extension.
                if (!EldeLio.Configuration.HelperClasses.A2LConverter.IsConverterAvailable)
                {
                    return false;
                }

                if (!this.MalNode.ChildExtensionList.Any(x => x is EcuProtocolCcp || x is EcuProtocolXcp))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Keeps names and references consistent after the ECU is renamed from PreviousName to
        /// newName.
        /// </summary>
        public void NotificationPropertyName(string newName)
        {
            // The trailing space keeps "ECU1" from matching "ECU10 ...".
            string oldPart = PreviousName + " ";
            foreach (var s in MalNode.GetChannelList().Where(x => ((IMalNode)x).Extension is EcuSignalStatus))
            {
                if (s.Name.StartsWith(oldPart))
                {
                    // Replaces the old prefix. With PreviousName "ECU1" and newName "Engine",
                    // channel "ECU1 Status" becomes "Engine Status".
                    s.Name = newName + " " + s.Name.Substring(s.Name.IndexOf(oldPart, System.StringComparison.Ordinal) + oldPart.Length);
                }
            }

            // The signals, the notifications and the formula scripts are told about the change in
            // this order. The last two get the same event args, which hold the new and the
            // previous reference and name.
            Signal.ProtocolStationNameChanged(MalNode.MalSystem, PreviousName, newName);

            ReferenceChangedEventArgs args = new ReferenceChangedEventArgs(MalNode.Reference,
                                                                           PreviousReference, newName,
                                                                           PreviousName);
            NotificationBase.OperandReferenceChanged(MalNode.MalSystem, args);
            FormulaScriptExpression.OperandReferenceChanged(MalNode.MalSystem, args);
        }


        /// <summary>
        /// Call converterCom in order to convert an A2L file.
        /// </summary>
        /// <param name="data"></param>
        [ExcludeFromCodeCoverage]
        public void CommandNotification_Convert(byte[] data)
        {
            // The raw data and this node are passed to A2LConverterCom. The Compare and Decompress
            // variants follow the same pattern.
            var result = EldeLio.Configuration.HelperClasses.A2LConverterCom.ConvertA2LToCfgInclude(data, this.MalNode);
            HandleA2LConverterResult(result, this.MalNode);
        }

        /// <summary>
        /// Call converterCom in order to compare two A2L files.
        /// </summary>
        /// <param name="data"></param>
        [ExcludeFromCodeCoverage]
        public void CommandNotification_Compare(byte[] data)
        {
            var result = EldeLio.Configuration.HelperClasses.A2LConverterCom.CompareA2Ls(data, this.MalNode);
            HandleA2LConverterResult(result, this.MalNode);
        }

        /// <summary>
        /// Call converterCom in order to decompress an cfginclude file.
        /// </summary>
        /// <param name="data"></param>
        [ExcludeFromCodeCoverage]
        public void CommandNotification_Decompress(byte[] data)
        {
            var result = EldeLio.Configuration.HelperClasses.A2LConverterCom.DecompressCfgInclude(data, this.MalNode);
            HandleA2LConverterResult(result, this.MalNode);
        }

        /// <summary>
        /// Call converter in order to convert an A2L file.
        /// </summary>
        /// <param name="nodes"></param>
        [ExcludeFromCodeCoverage]
        public string ConvertA2LToCfgInclude(IMalNode[] nodes)
        {
            // Only nodes[0] is used. A temporary directory is created for the converter and handed
            // to it through the parameters.
            string tmpDir = DataLogContainerWriter.GetTemporaryDirectory();
            string errorMessage = string.Empty;
            try
            {
                var result = EldeLio.Configuration.HelperClasses.A2LConverter.ConvertA2LToCfgInclude(
                    new EldeLio.Configuration.HelperClasses.A2LConverter.ConverterGuiParams(nodes[0], GetPlugInDatalogVersion(),
                                                       "converterLastInputDir", "converterLastOutputDir",
                                                       "converterLastXetkCpuDescDir", "converterLastXetkCpuTypeDir",
                                                       "converterLastXetkScriptConfigDir", tmpDir));

                HandleA2LConverterResult(result, nodes[0]);
            }
            catch (Exception exception)
            {
                // The exception is logged on nodes[0] and its text is returned. An empty return
                // value means no exception occurred.
                errorMessage = exception.ToString();
                nodes[0].AddLoggingError(DateTime.Now,
                                         string.Format("Exception occurred '{0}'",
                                                       errorMessage));
            }
            // The temporary directory is deleted both after success and after a caught exception,
            // because the catch block does not rethrow.
            DataLogContainerWriter.DeleteDirectory(tmpDir);
            return errorMessage;
        }

        /// <summary>
        /// Call converter in order to decompress an cfginclude file.
        /// </summary>
        /// <param name="nodes"></param>
        [ExcludeFromCodeCoverage]
        public void DecompressCfgInclude(IMalNode[] nodes)
        {
            // Only nodes[0] is used. There is no try/catch here, so an exception from the
            // converter reaches the caller.
            var result = EldeLio.Configuration.HelperClasses.A2LConverter.DecompressCfgInclude(new EldeLio.Configuration.HelperClasses.A2LConverter.ConverterGuiParams(nodes[0],
                  "converterLastInputDir", "converterLastOutputDir"));

            HandleA2LConverterResult(result, nodes[0]);
        }

        /// <summary>
        /// Call converter in order to compare two A2L files.
        /// </summary>
        /// <param name="nodes"></param>
        [ExcludeFromCodeCoverage]
        public void CompareA2Ls(IMalNode[] nodes)
        {
            // Like DecompressCfgInclude, this uses only nodes[0] and lets exceptions propagate.
            var result = EldeLio.Configuration.HelperClasses.A2LConverter.CompareA2Ls(new EldeLio.Configuration.HelperClasses.A2LConverter.ConverterGuiParams(nodes[0],
                                                         "converterLastInputDir", "converterLastOutputDir"));

            HandleA2LConverterResult(result, nodes[0]);
        }

        [ExcludeFromCodeCoverage]
        private static void HandleA2LConverterResult(EldeLio.Configuration.HelperClasses.A2LConverterResult result, IMalNode node)
        {
            // Exit code 0 adds the message as status information only when the message is not
            // empty.
            if (result.ExitCode == 0)
            {
                if (!string.IsNullOrEmpty(result.Message))
                {
                    node.AddStatusInformation(result.Message);
                }
            }
            else
            {
                // 0 success
                // 1 conversion exception
                // 2 cfginclude decompression exception
                // 3 compare exception

                string description;
                switch (result.ExitCode)
                {
                    case 1:
                        description = "A2L Conversion";
                        break;
                    case 2:
                        description = "cfginclude Decompression";
                        break;
                    case 3:
                        description = "A2L Comparison";
                        break;
                    default:
                        // Exit codes other than 1 to 3 return here, so nothing is logged and no
                        // output file is written.
                        return;
                }
                node.AddLoggingError(DateTime.Now, string.Format("Exception occurred in function '{0}': {1}", description, result.Message));

                // Only A2LConverterComResult instances that name an output file get their console
                // output saved.
                var extendedResult = result as EldeLio.Configuration.HelperClasses.A2LConverterComResult;
                if (extendedResult != null && !string.IsNullOrEmpty(extendedResult.OutputFileName))
                {
                    try
                    {
                        // FileMode.Create overwrites any existing file with that name.
                        using (var fs = new FileStream(extendedResult.OutputFileName, FileMode.Create))
                        {
                            using (var sw = new StreamWriter(fs))
                            {
                                sw.Write(result.Output);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Write failures are logged on the node and not thrown.
                        node.AddLoggingError(DateTime.Now, string.Format("Exception occurred while writing console output to file: {0}", e.Message));
                    }
                }
            }

        }
    }
}
