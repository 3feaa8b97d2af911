/*
 * Packs a main datalog configuration into a ccmc container by specializing the
 * DataLogContainerWriter export flow. The base constructor builds the temporary tree, and this
 * class adds a descriptionfiles folder and a deviceconf/openabk folder to it. During
 * ExportConfiguration, AddAdditionalFiles lists and copies the active external description files
 * and the openabk display files, then hands over to the base user-file step. The configuration
 * file is then exported through the Logger, and the tool configuration file is written either by
 * MalNode.MalSystem.ExportSystem or from a stream given at construction. For each additional file,
 * GetPreferredFile chooses between the referenced path and a copy found in an earlier container by
 * the reader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Acquisition.MalApiEx;
using System.Xml;
using System.IO;
using EldeLio.Configuration.Properties;

namespace EldeLio.Configuration.HelperClasses
{
    public class CcmcWriter : DataLogContainerWriter
    {
        /// <summary>
        /// Member names are written verbatim into the dbtype element by AddAdditionalFiles, so
        /// renaming a member changes the produced structure file; files of type XETK get no
        /// desc_file entry.
        /// </summary>
        public enum FileType
        {
            /// <summary>
            /// file is a can database
            /// </summary>
            CANDB,
            /// <summary>
            /// file is a lin database
            /// </summary>
            LDF,
            /// <summary>
            /// file is a fibex database
            /// </summary>
            FIBEX,
            /// <summary>
            /// file is an AUTOSAR arxml file
            /// </summary>
            AutoSAR,
            /// <summary>
            /// file is an XETK script
            /// </summary>
            XETK,
            /// <summary>
            /// file type can be anything else
            /// </summary>
            Unkown
        };

        public enum InterfaceType
        {
            /// <summary>
            /// the description file references a CAN database
            /// </summary>
            CAN,
            /// <summary>
            /// the description file references a CAN database that is not mapped to a physical CAN channel
            /// </summary>
            VirtualCAN,
            /// <summary>
            /// the description file references a LIN database
            /// </summary>
            LIN,
            /// <summary>
            /// the description file references a FlexRay cluster configuration
            /// </summary>
            FlexRay,
            /// <summary>
            /// the description file references a MOST configuration
            /// </summary>
            MOST,
            /// <summary>
            /// the description file references an Ethernet configuration
            /// </summary>
            Ethernet,
            /// <summary>
            /// interface is unknown
            /// </summary>
            Unkown
        };
        /// <summary>
        /// Name of the top-level temporary folder that receives the copied description files.
        /// </summary>
        public const string DESCRIPTIONFILES = "descriptionfiles";
        /// <summary>
        /// Used both as the folder name under deviceconf and as the type text of the openabk
        /// devconf_file entries.
        /// </summary>
        public const string OPENABK = "openabk";
        /// <summary>
        /// Fixed name under which the display app configuration is stored in the container,
        /// whatever the source file is called.
        /// </summary>
        public const string IPEAPP_FILE = "Display_Android_openABK_App_Module";
        /// <summary>
        /// Fixed name under which the openabk layout is stored; GetOpenAbkLayoutFileName also uses
        /// it to find the layout among files read from an earlier container.
        /// </summary>
        public const string OPENABK_FILE = "Display_EMBU-Sys_EMBU-Chart";
        /// <summary>
        /// The two names are passed to the base constructor; ISF_FILE is not empty, so
        /// WriteIpemotionFile is always true and every ccmc export contains a toolconf file.
        /// </summary>
        public const string CFG_FILE = "datalog.cfg";
        public const string ISF_FILE = "datalog.isf";
        /// <summary>
        /// Becomes the root element name, ccmc_structure_file.
        /// </summary>
        protected override String StructureFileType { get { return "ccmc"; } }
        protected override String ExporterType { get { return "CCMC"; } }
        protected override String DataLogConfigurationType { get { return "CFG"; } }
        protected override String IpemotionConfigurationType { get { return "IPEMOTION"; } }
        protected override String StructureFileVersion { get { return "0.1.1"; } }
        protected override string ResourcesCurrentOperationContainerWriter {get { return Resources.CurrentOperationCreatingCcmc; }}

        protected string TempDirDescriptionfiles { get; private set; }
        protected string TempDirDeviceconfOpenabk { get; private set; }

        public CcmcWriter(IMalNode malNode, List<IMalNode> mainConfigNodes, DataLogContainerReader reader)
            : base(malNode, mainConfigNodes, reader, CFG_FILE, ISF_FILE)
        {
            // The base constructor has already created TempDir and TempDirDeviceconf, so these
            // folders can be nested inside them here.
            TempDirDescriptionfiles = Path.Combine(TempDir, DESCRIPTIONFILES);
            Directory.CreateDirectory(TempDirDescriptionfiles);
            TempDirDeviceconfOpenabk = Path.Combine(TempDirDeviceconf, OPENABK);
            Directory.CreateDirectory(TempDirDeviceconfOpenabk);
        }

        /// <summary>
        /// Chains to the first constructor so the folders exist, then stores a stream whose content
        /// replaces the system export in WriteIpemotionConfigurationFile.
        /// </summary>
        public CcmcWriter(IMalNode malNode, List<IMalNode> mainConfigNodes, DataLogContainerReader reader, Stream isfStream)
            : this(malNode, mainConfigNodes, reader)
        {
            IpemotionFileStream = isfStream;
        }

        /// <summary>
        /// Logger.ExportMainConfig returns an error text; ExportConfiguration treats any non-empty
        /// text as failure.
        /// </summary>
        protected override string WriteDatalogConfigurationFile(string exportDirectory)
        {
            string outputFileDatalogConfiguration = Path.Combine(exportDirectory, DataLogConfigurationFileName);
            return Logger.ExportMainConfig(outputFileDatalogConfiguration, Nodes);
        }

        protected override string WriteIpemotionConfigurationFile(string exportDirectory)
        {
            try
            {
                string outputFileIpemotionConfiguration = Path.Combine(exportDirectory, IpemotionConfigurationFileName);
                // Without a supplied stream the configuration is exported from the MAL system
                // directly into the toolconf folder.
                if (IpemotionFileStream == null)
                {
                    MalNode.MalSystem.ExportSystem(outputFileIpemotionConfiguration, true, false);
                }
                else
                {
                    // The stream is rewound first because it may already have been read; it must
                    // therefore support seeking.
                    IpemotionFileStream.Seek(0, SeekOrigin.Begin);
                    using (var writer = new FileStream(outputFileIpemotionConfiguration, FileMode.Create, FileAccess.Write))
                    {
                        IpemotionFileStream.CopyTo(writer);
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are traced and returned as text instead of thrown, matching the
                // error-string contract of the other Write methods.
                MalNode.TraceInformation(MalNode.MalConfiguration.Name + ": Exception: " + e.Message);
                return e.Message;
            }
            return String.Empty;
        }

        protected override string WriteCertificatesFiles(string exportDirectory)
        {
            return Logger.ExportCertificates(exportDirectory, Nodes);
        }

        /// <summary>
        /// Runs before the configuration files are written. It returns at the first exception with
        /// its message and skips the base user-file step, otherwise it returns the result of the
        /// base step.
        /// </summary>
        protected override string AddAdditionalFiles(XmlDocument xmlDocument, XmlElement xmlFiles)
        {
            try
            {
                // handle external database files first:
                var extFileNodes = Nodes.Where(x => x.Extension is ExternalFile && x.Active && !LoggerObject.IsAnyAncestorInactive(x)).ToList();
                // Only the extensions of nodes that are active themselves and have no inactive
                // ancestor are considered.
                List<ExternalFile> externalFiles = extFileNodes.Select(o => o.Extension as ExternalFile).ToList();
                foreach (ExternalFile extFile in externalFiles)
                {
                    // A location with invalid characters, no resolvable path or no file name part
                    // is skipped silently rather than failing the export.
                    if (extFile == null || FileNameOrPathHasInvalidChars(extFile.FileLocation))
                    {
                        continue;
                    }
                    string databasePath = GetDatabaseFileName(extFile);
                    if (String.IsNullOrEmpty(databasePath))
                    {
                        continue;
                    }
                    string filename = Path.GetFileName(databasePath);
                    if (String.IsNullOrEmpty(filename))
                    {
                        continue;
                    }
                    // XETK scripts are not described as databases here; their related files are
                    // collected by the base AddUserFiles.
                    if (extFile.FileType == FileType.XETK)
                    {
                        continue;
                    }
                    
                    // Each entry records the target file name, the type name and the source
                    // interface type and number, for example filename body.dbc, dbtype CANDB, type
                    // CAN, num 1.
                    XmlElement xmlDbFile = xmlDocument.CreateElement("desc_file");
                    xmlFiles.AppendChild(xmlDbFile);
                    xmlDbFile.AppendChild(xmlDocument.CreateElement("filename")).InnerText = filename;
                    xmlDbFile.AppendChild(xmlDocument.CreateElement("dbtype")).InnerText = extFile.FileType.ToString();
                    XmlElement xmlDescSourceInterface = xmlDocument.CreateElement("source");
                    xmlDbFile.AppendChild(xmlDescSourceInterface);
                    xmlDescSourceInterface.AppendChild(xmlDocument.CreateElement("type")).InnerText = extFile.InterfaceType.ToString();
                    xmlDescSourceInterface.AppendChild(xmlDocument.CreateElement("num")).InnerText = extFile.InterfaceNumber.ToString();

                    // The file keeps its own name in descriptionfiles; CopyFileToTempDir does
                    // nothing if that name is already present or the source does not exist.
                    CopyFileToTempDir(TempDirDescriptionfiles, databasePath);
                }

                // Only the first node carrying a DisplayOpenAbk extension is used.
                IMalNode displayNode = Nodes.Find(x => x.Extension is DisplayOpenAbk);
                if (displayNode != null)
                {
                    DisplayOpenAbk ext = displayNode.Extension as DisplayOpenAbk;
                    if (ext != null)
                    {
                        string filenameWithPath = GetOpenAbkLayoutFileName(ext);
                        if (!String.IsNullOrEmpty(filenameWithPath))
                        {
                            XmlElement deviceconfOpenabk = xmlDocument.CreateElement("devconf_file");
                            xmlFiles.AppendChild(deviceconfOpenabk);
                            deviceconfOpenabk.AppendChild(xmlDocument.CreateElement("filename")).InnerText = OPENABK_FILE;
                            deviceconfOpenabk.AppendChild(xmlDocument.CreateElement("type")).InnerText = OPENABK;

                            // The layout is renamed to OPENABK_FILE during the copy, matching the
                            // filename written into the entry.
                            CopyFileToTempDir(TempDirDeviceconfOpenabk, filenameWithPath, OPENABK_FILE);
                        }

                        // The app configuration path is taken as returned, without going through
                        // GetPreferredFile, and is stored under IPEAPP_FILE next to the layout.
                        string filenameApp = ext.GetAppConfiguration();
                        if (!String.IsNullOrEmpty(filenameApp))
                        {
                            XmlElement deviceconfApp = xmlDocument.CreateElement("devconf_file");
                            xmlFiles.AppendChild(deviceconfApp);
                            deviceconfApp.AppendChild(xmlDocument.CreateElement("filename")).InnerText = IPEAPP_FILE;
                            deviceconfApp.AppendChild(xmlDocument.CreateElement("type")).InnerText = OPENABK;

                            CopyFileToTempDir(TempDirDeviceconfOpenabk, filenameApp, IPEAPP_FILE);
                        }
                    }
                }
            }
            catch(Exception e)
            {
                MalNode.TraceInformation(MalNode.MalConfiguration.Name + ": Exception: " + e.Message);
                return e.Message;
            }

            return base.AddAdditionalFiles(xmlDocument, xmlFiles);
        }

        /// <summary>
        /// Returns the layout path to package, or an empty string when neither the referenced
        /// layout nor one read from an earlier container exists.
        /// </summary>
        private String GetOpenAbkLayoutFileName(DisplayOpenAbk display)
        {
            String displayFileName = display.FileNameOpenAbkLayout;
            
            List<String> openAbkLayoutListFromContainer = new List<String>();
            // With no reader the container list stays empty, so only the referenced file can be
            // chosen.
            if(Reader != null)
            {
                openAbkLayoutListFromContainer.Add(Reader.GetOpenAbkLayoutFileName());
            }

            // IgnoreFromCcmiOption forces the referenced file to be tried first; otherwise the
            // logger's display-file option decides the order.
            var preference = display.IgnoreFromCcmiOption ? LoggerObject.PreferredAdditionalFiles.Reference : Logger.Option_PreferredDisplayFiles;
            return GetPreferredFile(preference, displayFileName, openAbkLayoutListFromContainer, OPENABK_FILE);
        }

        /// <summary>
        /// An updated external file is used from its location as is; otherwise the referenced path
        /// and the database paths read from an earlier container are weighed by the logger's
        /// database-file option, matching container entries by the file name of the location.
        /// </summary>
        private String GetDatabaseFileName(ExternalFile extFile)
        {
            String dbPath = extFile.FileLocation;
            if (extFile.FileUpdated)
            {
                return dbPath;
            }
            List<String> dbPathListFromContainer = new List<String>();
            if (Reader != null)
            {
                dbPathListFromContainer.AddRange(Reader.GetPathDatabaseFiles());
            }
            return GetPreferredFile(Logger.Option_PreferredDatabaseFiles, dbPath, dbPathListFromContainer);
        }
    }
}
