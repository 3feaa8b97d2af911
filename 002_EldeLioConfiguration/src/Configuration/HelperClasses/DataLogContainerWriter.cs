/*
 * Base for writers that package a datalog configuration into a gzip-compressed tar container. The
 * constructor creates a unique temporary folder with deviceconf/datalog, toolconf, userfiles and
 * certificates subfolders. ExportConfiguration then builds structure.xml: it calls the overridable
 * AddAdditionalFiles, has the subclass write the configuration file, the optional tool
 * configuration file and the certificates into their folders, saves structure.xml at the top of
 * the tree, packs the tree into the target path and always deletes it. Subclasses supply the type
 * names and the three Write methods, which report failure as a non-empty message. Helper methods
 * choose between a referenced file and one read from an earlier container, and copy files into the
 * tree without overwriting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Linq;
using ICSharpCode.SharpZipLib.Tar;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Acquisition.MalApiEx;
using EldeLio.Configuration.Properties;
using ICSharpCode.SharpZipLib.GZip;

namespace EldeLio.Configuration.HelperClasses
{
    public abstract class DataLogContainerWriter
    {
        public const string DEVICECONF = "deviceconf";
        public const string TOOLCONF = "toolconf";
        public const string DATALOG = "datalog";
        public const string USERFILES = "userfiles";
        public const string CERTIFICATES = "certificates";
        
        /// <summary>
        /// May be null; every use checks it and then falls back to an empty list of files from an
        /// earlier container.
        /// </summary>
        protected DataLogContainerReader Reader;
        protected IMalNode MalNode { get; private set;}
        /// <summary>
        /// The constructor ensures the extension is a Logger, so this cast is expected to succeed.
        /// </summary>
        protected Logger Logger
        {
            get { return MalNode.Extension as Logger; }
        }

        /// <summary>
        /// The configuration nodes to export; the second CcmiWriter constructor passes an empty
        /// list.
        /// </summary>
        protected readonly List<IMalNode> Nodes;

        protected string TempDir { get; private set; }
        protected string TempDirDeviceconf { get; private set; }
        protected string TempDirDeviceconfDatalog { get; private set; }
        protected string TempDirToolconf { get; private set; }
        protected string TempDirUserfiles { get; private set; }
        protected string TempDirCertificates { get; private set; }
        protected string DataLogConfigurationFileName { get; set; }
        protected string DataLogConfigurationFileNameWithoutExtension { get; set; }
        protected string IpemotionConfigurationFileName { get; set; }
        protected string IpemotionConfigurationFileNameWithoutExtension { get; set; }
        protected Stream IpemotionFileStream;
        /// <summary>
        /// True only when a non-empty tool configuration file name was given to the constructor; it
        /// controls whether ExportConfiguration writes and lists that file.
        /// </summary>
        protected bool WriteIpemotionFile { get; set; }
        
        protected abstract String StructureFileType { get; }
        protected abstract String ExporterType { get; }
        protected abstract String StructureFileVersion { get; }
        protected abstract String ResourcesCurrentOperationContainerWriter { get; }
        protected abstract String DataLogConfigurationType { get; }
        protected abstract String IpemotionConfigurationType { get; }

        protected abstract String WriteDatalogConfigurationFile(String exportDirectory);
        protected abstract String WriteIpemotionConfigurationFile(String exportDirectory);
        protected abstract String WriteCertificatesFiles(String exportDirectory);

        /// <summary>
        /// The node and its extension type are checked first, and dLName before any temporary
        /// folder is created, so an invalid argument leaves nothing on disk.
        /// </summary>
        protected DataLogContainerWriter(IMalNode malNode, List<IMalNode> nodes, DataLogContainerReader reader, string dLName, string ipeName)
        {
            if (malNode == null)
            {
                throw new ArgumentNullException("malNode");
            }
            if (!(malNode.Extension is Logger))
            {
                throw new ArgumentException("Extension class of provided malNode must be of type Logger");
            }
            
            MalNode = malNode;
            Nodes = nodes;
            Reader = reader;

            if (String.IsNullOrEmpty(dLName))
            {
                throw new System.ArgumentNullException("dLName");
            }

            WriteIpemotionFile = !string.IsNullOrEmpty(ipeName);

            // All subfolders sit under one unique folder, which ExportConfiguration later packs
            // and removes as a whole.
            TempDir = GetTemporaryDirectory();
            TempDirDeviceconf = Path.Combine(TempDir, DEVICECONF);
            Directory.CreateDirectory(TempDirDeviceconf);
            TempDirDeviceconfDatalog = Path.Combine(TempDirDeviceconf, DATALOG);
            Directory.CreateDirectory(TempDirDeviceconfDatalog);
            TempDirToolconf = Path.Combine(TempDir, TOOLCONF);
            Directory.CreateDirectory(TempDirToolconf);
            TempDirUserfiles = Path.Combine(TempDir, USERFILES);
            Directory.CreateDirectory(TempDirUserfiles);
            TempDirCertificates = Path.Combine(TempDir, CERTIFICATES);
            Directory.CreateDirectory(TempDirCertificates);

            DataLogConfigurationFileName = dLName;
            DataLogConfigurationFileNameWithoutExtension = Path.GetFileNameWithoutExtension(dLName);
            if (WriteIpemotionFile)
            {
                IpemotionConfigurationFileName = ipeName;
                IpemotionConfigurationFileNameWithoutExtension = Path.GetFileNameWithoutExtension(ipeName);
            }
        }

        /// <summary>
        /// Writes the archive to gzoFilename, replacing an existing file; the using block closes
        /// the tar stream and with it the gzip and file streams.
        /// </summary>
        public static void CreateTarGz(string gzoFilename, string sourceDirectory)
        {
            using (var tarArchive = TarArchive.CreateOutputTarArchive(new GZipOutputStream(File.Create(gzoFilename))))
            {
                // RootPath is set with forward slashes and without a trailing slash, the same
                // slash form used for the entry names below.
                tarArchive.RootPath = sourceDirectory.Replace('\\', '/');
                if (tarArchive.RootPath.EndsWith("/"))
                {
                    tarArchive.RootPath = tarArchive.RootPath.Remove(tarArchive.RootPath.Length - 1);
                }
                AddDirectoryFilesToTar(tarArchive, sourceDirectory, true);
            }
        }

        /// <summary>
        /// Adds the files of a folder first and then, if recurse is set, each subfolder
        /// depth-first; empty folders produce no entry.
        /// </summary>
        protected static void AddDirectoryFilesToTar(TarArchive tarArchive, string sourceDirectory, bool recurse)
        {
            string[] filenames = Directory.GetFiles(sourceDirectory);
            foreach (string filename in filenames)
            {
                TarEntry tarEntry = TarEntry.CreateEntryFromFile(filename);
                // SharpZipLib cuts the current directory off the name first, then the RootPath would miss files below it
                tarEntry.Name = filename.Replace('\\', '/').Substring(Path.GetPathRoot(filename).Length);
                tarArchive.WriteEntry(tarEntry, true);
            }
            if (recurse)
            {
                string[] directories = Directory.GetDirectories(sourceDirectory);
                foreach (string directory in directories)
                    AddDirectoryFilesToTar(tarArchive, directory, true);
            }
        }

        /// <summary>
        /// A null or empty name counts as valid here.
        /// </summary>
        protected static bool FileNameHasInvalidChars(String fileNameWithoutPath)
        {
            if (String.IsNullOrEmpty(fileNameWithoutPath))
            {
                return false;
            }

            return Path.GetInvalidFileNameChars().Any(c => fileNameWithoutPath.Contains(c.ToString()));
        }

        protected static bool DirectoryNameHasInvalidChars(String directoryName)
        {
            if (String.IsNullOrEmpty(directoryName))
            {
                return false;
            }

            Path.GetInvalidPathChars();

            return Path.GetInvalidPathChars().Any(c => directoryName.Contains(c.ToString()));
        }

        /// <summary>
        /// The text is split after the last directory separator. For example C:\db\a.dbc on Windows
        /// gives file name a.dbc and folder C:\db\. A text without a separator is checked entirely
        /// as a file name, and its empty folder part passes.
        /// </summary>
        protected static bool FileNameOrPathHasInvalidChars(String fileNameWithPath)
        {
            if (String.IsNullOrEmpty(fileNameWithPath))
            {
                return false;
            }

            int index = fileNameWithPath.LastIndexOf(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal) + 1;
            string fileName = fileNameWithPath.Substring(index);
            string directory = fileNameWithPath.Substring(0, index);

            if (FileNameHasInvalidChars(fileName))
            {
                return true;
            }

            if (DirectoryNameHasInvalidChars(directory))
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Files get normal attributes first so that read-only files can be deleted; subfolders are
        /// emptied recursively, so the final non-recursive Delete only meets an empty folder.
        /// </summary>
        public static void DeleteDirectory(string target)
        {
            string[] files = Directory.GetFiles(target);
            string[] dirs = Directory.GetDirectories(target);

            foreach (string file in files)
            {
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }

            foreach (string dir in dirs)
            {
                DeleteDirectory(dir);
            }

            Directory.Delete(target, false);
        }

        /// <summary>
        /// GetTempFileName creates a uniquely named empty file; deleting it and creating a folder
        /// with the same path yields a unique folder.
        /// </summary>
        public static string GetTemporaryDirectory()
        {
            string tempDirectory = Path.GetTempFileName();
            File.Delete(tempDirectory);
            Directory.CreateDirectory(tempDirectory);

            return tempDirectory;
        }

        /// <summary>
        /// Never overwrites: if the target name already exists the first copy is kept, and a
        /// missing source is skipped silently.
        /// </summary>
        protected static void CopyFileToTempDir(string tempDir, string sourceFileLocation, string fileName)
        {
            string outputFileName = Path.Combine(tempDir, fileName);
            if (!File.Exists(outputFileName) && File.Exists(sourceFileLocation))
            {
                File.Copy(sourceFileLocation, outputFileName);
            }
        }

        /// <summary>
        /// A source path ending in a separator has no file name and is ignored.
        /// </summary>
        protected static void CopyFileToTempDir(string tempDir, string sourceFileLocation)
        {
            string fileName = Path.GetFileName(sourceFileLocation);
            if (String.IsNullOrEmpty(fileName))
            {
                return;
            }

            CopyFileToTempDir(tempDir, sourceFileLocation, fileName);
        }

        /// <summary>
        /// Default step only adds user files; CcmcWriter adds its own entries first and then calls
        /// this.
        /// </summary>
        protected virtual string AddAdditionalFiles(XmlDocument xmlDocument, XmlElement xmlFiles)
        {
            return AddUserFiles(xmlDocument, xmlFiles);
        }

        /// <summary>
        /// For each path, GetUserfileName picks the referenced file or a container copy. A
        /// referenced file is renamed through GetSanitizedFilename using the device name at the
        /// same index, or an empty name past the end of deviceNames, while a container copy keeps
        /// its file name. Each resulting (source path, target name) pair is appended to refList.
        /// </summary>
        private void ProcessXetkFiles(EcuProtocolXcp ext, List<string> files, List<string> deviceNames, ref List<Tuple<string, string>> refList)
        {
            for (int i = 0; i < files.Count; i++)
            {
                string path = files[i];
                if (String.IsNullOrEmpty(path))
                {
                    continue;
                }

                string preferredPath = GetUserfileName(path);
                if (String.IsNullOrEmpty(preferredPath))
                {
                    continue;
                }

                string fileName = Path.GetFileName(preferredPath);
                // Equality means the referenced file was chosen rather than a container copy.
                if (path == preferredPath)
                {
                    string deviceName = deviceNames.Count > i ? deviceNames[i] : String.Empty;
                    fileName = ext.GetSanitizedFilename(path, null, deviceName, true, true);
                    if (String.IsNullOrEmpty(fileName))
                    {
                        continue;
                    }
                }

                refList.Add(new Tuple<string, string>(preferredPath, fileName));
            }
        }

        /// <summary>
        /// Runs only when the registry option is set, and handles only active XCP nodes with no
        /// inactive ancestor that carry both a script name and a base64 script. The XML arguments
        /// receive no entries, and the return value is always empty.
        /// </summary>
        protected virtual string AddUserFiles(XmlDocument xmlDocument, XmlElement xmlFiles)
        {
            if (LoggerObject.RegistryOption_XetkBinaryScriptSupported)
            {
                var ecuExtensions = Nodes.Where(x => x.Extension is EcuProtocolXcp && x.Active && !LoggerObject.IsAnyAncestorInactive(x)).ToList();

                foreach (IMalNode node in ecuExtensions)
                {
                    var ext = node.Extension as EcuProtocolXcp;
                    if (ext == null || String.IsNullOrEmpty(ext.XetkScriptName) || String.IsNullOrEmpty(ext.XetkScriptBase64))
                    {
                        continue;
                    }

                    // The three device names are matched by index to the entries of each file list
                    // in ProcessXetkFiles.
                    List<string> devices = new List<string>(){ ext.XetkDevice1Name, ext.XetkDevice2Name, ext.XetkDevice3Name };
                    List<Tuple<string, string>> refLists = new List<Tuple<string, string>>();
                    // Description, CPU type and script configuration files are processed in this
                    // order; since copies never overwrite, an earlier file wins when two target
                    // names collide.
                    ProcessXetkFiles(ext, ext.XetkCpuDescriptionFilesList, devices, ref refLists);
                    ProcessXetkFiles(ext, ext.XetkCpuTypeFilesList, devices, ref refLists);
                    ProcessXetkFiles(ext, ext.XetkScriptConfigFilesList, devices, ref refLists);

                    AddUserFiles(refLists);
                }
            }

            return String.Empty;
        }

        /// <summary>
        /// Each pair is (source path, target name); incomplete pairs are skipped and the files land
        /// in the userfiles folder.
        /// </summary>
        protected void AddUserFiles(List<Tuple<string, string>> files)
        {
            foreach (Tuple<string, string> tuple in files)
            {
                if (tuple == null || String.IsNullOrEmpty(tuple.Item1) || String.IsNullOrEmpty(tuple.Item2))
                {
                    continue;
                }

                CopyFileToTempDir(TempDirUserfiles, tuple.Item1, tuple.Item2);
            }
        }

        /// <summary>
        /// Returns an existing path or an empty string. An empty source gives an empty result.
        /// Container entries are matched by file-name suffix, using fileNameFromContainer or, if
        /// that is empty, the source's file name. Container first: for source D:\dbs\body.dbc and
        /// an existing container entry C:\tmp\x\body.dbc, the container path is returned, and
        /// otherwise the source if it exists. Reference first: the same checks in reverse order.
        /// Any other preference value yields an empty string.
        /// </summary>
        protected static string GetPreferredFile(LoggerObject.PreferredAdditionalFiles preference, String sourceFileName, List<String> filesFromContainer, string fileNameFromContainer = "")
        {
            if (String.IsNullOrEmpty(sourceFileName))
            {
                return String.Empty;
            }
            if (String.IsNullOrEmpty(fileNameFromContainer))
            {
                fileNameFromContainer = Path.GetFileName(sourceFileName);
            }

            switch (preference)
            {
                case LoggerObject.PreferredAdditionalFiles.Container:
                    if (filesFromContainer != null)
                    {
                        // Find returns null when no entry matches, and File.Exists then returns
                        // false, so the search moves on.
                        string filePathFromContainer = filesFromContainer.Find(x => x.EndsWith(fileNameFromContainer));
                        if (File.Exists(filePathFromContainer))
                        {
                            return filePathFromContainer;
                        }
                    }
                    if (File.Exists(sourceFileName))
                    {
                        return sourceFileName;
                    }
                    break;
                case LoggerObject.PreferredAdditionalFiles.Reference:
                    if (File.Exists(sourceFileName))
                    {
                        return sourceFileName;
                    }
                    if (filesFromContainer != null)
                    {
                        string filePathFromContainer = filesFromContainer.Find(x => x.EndsWith(fileNameFromContainer));
                        if (File.Exists(filePathFromContainer))
                        {
                            return filePathFromContainer;
                        }
                    }
                    break;
            }

            return String.Empty;
        }

        /// <summary>
        /// Uses the logger's user-file option and the user files read from an earlier container, if
        /// there is a reader.
        /// </summary>
        private string GetUserfileName(String sourceFileName)
        {
            List<String> userFileListFromContainer = new List<String>();
            if (Reader != null)
            {
                userFileListFromContainer.AddRange(Reader.GetUserFiles());
            }
            return GetPreferredFile(Logger.Option_PreferredUserFiles, sourceFileName, userFileListFromContainer);
        }

        /// <summary>
        /// Returns an empty string on success or the error messages. Any failure is traced, and the
        /// temporary tree is deleted in every case, so the folders created by the constructor no
        /// longer exist after the call.
        /// </summary>
        public string ExportConfiguration(string containerFilePath)
        {
            string error = string.Empty;
            try
            {
                // export xml structure file:
                XmlDocument xmlStructureFile = new XmlDocument();
                XmlElement xmlRootElement = xmlStructureFile.CreateElement(StructureFileType + "_structure_file");
                xmlStructureFile.AppendChild(xmlRootElement);

                XmlElement xmlTmp = xmlStructureFile.CreateElement("version");
                xmlTmp.InnerText = StructureFileVersion;
                xmlRootElement.AppendChild(xmlTmp);

                XmlElement xmlDocumentation = xmlStructureFile.CreateElement("documentation");
                xmlRootElement.AppendChild(xmlDocumentation);
                xmlTmp = xmlStructureFile.CreateElement("exported_by");
                xmlTmp.InnerText = "EldeLio PlugIn";
                xmlDocumentation.AppendChild(xmlTmp);
                xmlTmp = xmlStructureFile.CreateElement("export_date_time");
                xmlTmp.InnerText = Logger.ExportDateTime.ToString("yyyy.MM.dd_hh:mm:ss");
                xmlDocumentation.AppendChild(xmlTmp);
                xmlTmp = xmlStructureFile.CreateElement("exporter");
                xmlTmp.InnerText = "EldeLio PlugIn " + ExporterType + " exporter";
                xmlDocumentation.AppendChild(xmlTmp);
                xmlTmp = xmlStructureFile.CreateElement("exporter_version");
                xmlTmp.InnerText = Logger.GetPlugInDatalogVersion().ToString();
                xmlDocumentation.AppendChild(xmlTmp);
                
                XmlElement xmlFiles = xmlStructureFile.CreateElement("files");
                xmlRootElement.AppendChild(xmlFiles);
                
                // Runs before the configuration file is written, so entries for description,
                // display and user files come before the devconf_file entry in the files element.
                AddAdditionalFiles(xmlStructureFile, xmlFiles);

                // write datalog configuration file
                string errorTmp = WriteDatalogConfigurationFile(TempDirDeviceconfDatalog);
                // A non-empty error text from a Write method is turned into an exception so that
                // the common catch block traces it and returns it.
                if (!string.IsNullOrEmpty(errorTmp))
                {
                    throw new Exception(errorTmp);
                }

                XmlElement xmlDatalogConfigurationFile = xmlStructureFile.CreateElement("devconf_file");
                xmlFiles.AppendChild(xmlDatalogConfigurationFile);
                xmlTmp = xmlStructureFile.CreateElement("filename");
                xmlTmp.InnerText = DataLogConfigurationFileName;
                xmlDatalogConfigurationFile.AppendChild(xmlTmp);
                xmlTmp = xmlStructureFile.CreateElement("type");
                xmlTmp.InnerText = DATALOG;
                xmlDatalogConfigurationFile.AppendChild(xmlTmp);
                xmlTmp = xmlStructureFile.CreateElement("subtype");
                xmlTmp.InnerText = DataLogConfigurationType;
                xmlDatalogConfigurationFile.AppendChild(xmlTmp);

                if (WriteIpemotionFile)
                {
                    // write Ipemotion configuration file:
                    errorTmp = WriteIpemotionConfigurationFile(TempDirToolconf);
                    if (!string.IsNullOrEmpty(errorTmp))
                    {
                        throw new Exception(errorTmp);
                    }

                    XmlElement xmlIpemotionConfigurationFile = xmlStructureFile.CreateElement("toolconf_file");
                    // The toolconf_file entry is nested inside the datalog devconf_file element
                    // rather than added directly to files.
                    xmlDatalogConfigurationFile.AppendChild(xmlIpemotionConfigurationFile);
                    xmlTmp = xmlStructureFile.CreateElement("filename");
                    xmlTmp.InnerText = IpemotionConfigurationFileName;
                    xmlIpemotionConfigurationFile.AppendChild(xmlTmp);
                    xmlTmp = xmlStructureFile.CreateElement("type");
                    xmlTmp.InnerText = IpemotionConfigurationType;
                    xmlIpemotionConfigurationFile.AppendChild(xmlTmp);
                }

                // write certificates:
                errorTmp = WriteCertificatesFiles(TempDirCertificates);
                if (!string.IsNullOrEmpty(errorTmp))
                {
                    throw new Exception(errorTmp);
                }

                // The structure file is saved last, at the top of the tree, after every entry has
                // been added.
                xmlStructureFile.Save(Path.Combine(TempDir, "structure.xml"));

                MalNode.SetCurrentOperation(ResourcesCurrentOperationContainerWriter);

                CreateTarGz(containerFilePath, TempDir);
            }
            catch (Exception exception)
            {
                MalNode.TraceInformation(MalNode.MalConfiguration.Name + ": Exception: " + exception.Message);
                error = exception.Message;
            }
            finally
            {
                // Delete temporary directory
                if (!string.IsNullOrEmpty(TempDir) && Directory.Exists(TempDir))
                {
                    try
                    {
                        DeleteDirectory(TempDir);
                    }
                    catch (Exception e)
                    {
                        MalNode.TraceInformation(MalNode.MalConfiguration.Name + ": Exception: " + e.Message);
                        // A deletion error is appended to an earlier error with a blank line
                        // between them, so neither message is lost.
                        error = string.IsNullOrEmpty(error) ? e.Message : error + "\r\n\r\n" + e.Message;
                    }
                }
            }

            return error;
        }
    }
}
