/*
 * Packs an include (sub) configuration into a ccmi container through the DataLogContainerWriter
 * export flow. One constructor exports the given include nodes and copies a supplied stream as the
 * tool sub-configuration; the other repackages an existing include file and a list of existing
 * user files, with no toolconf entry because the tool file name is empty.
 * WriteDatalogConfigurationFile and AddUserFiles pick their branch from whichever fields the
 * chosen constructor set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Acquisition.MalApiEx;

namespace EldeLio.Configuration.HelperClasses
{
    public class CcmiWriter :  DataLogContainerWriter
    {
        /// <summary>
        /// Becomes the root element name, ccmi_structure_file.
        /// </summary>
        protected override String StructureFileType { get { return "ccmi"; } }
        protected override String ExporterType { get { return "CCMI"; } }
        protected override String DataLogConfigurationType { get { return "CFGINCLUDE"; } }
        protected override String IpemotionConfigurationType { get { return "IPEMOTIONSUBCONFIG"; } }
        protected override String StructureFileVersion { get { return "0.0.1"; } }
        protected override string ResourcesCurrentOperationContainerWriter
        {
            get { return Resources.CurrentOperationCreatingCcmi; }
        }

        private readonly string _existingIncludeFile;
        private readonly List<Tuple<string, string>> _existingUserFiles;
        /// <summary>
        /// Key identifier handed to Logger.ExportSubConfig when the sub-configuration is exported.
        /// </summary>
        private readonly string _keyId;

        /// <summary>
        /// Requires at least one include node and a non-null stream; a non-empty iszName makes
        /// ExportConfiguration write the stream as a toolconf file.
        /// </summary>
        public CcmiWriter(IMalNode malNode, List<IMalNode> includeNodes, DataLogContainerReader reader, string includeName, Stream iszStream, string iszName, string keyId) : base(malNode, includeNodes, reader, includeName, iszName)
        {
            _keyId = keyId;
            if (includeNodes == null || includeNodes.Count == 0)
            {
                throw new ArgumentNullException("includeNodes");
            }
            if (iszStream == null)
            {
                throw new ArgumentNullException("iszStream");
            }

            IpemotionFileStream = iszStream;
        }

        /// <summary>
        /// Packs an existing include file, whose file name becomes the configuration file name;
        /// Nodes is empty and no toolconf file is written because iszName is empty.
        /// </summary>
        public CcmiWriter(IMalNode malNode, DataLogContainerReader reader, string existingIncludeFile, List<Tuple<string, string>> existingUserFiles) 
            : base(malNode, new List<IMalNode>(), reader, Path.GetFileName(existingIncludeFile), string.Empty)
        {
            if (!File.Exists(existingIncludeFile))
            {
                throw new ArgumentException("File doesn't exist", "existingIncludeFile");
            }
            _existingIncludeFile = existingIncludeFile;
            _existingUserFiles = existingUserFiles;
        }

        protected override string WriteDatalogConfigurationFile(string exportDirectory)
        {
            string outputFileDatalogConfiguration = Path.Combine(exportDirectory, DataLogConfigurationFileName);
            string errorTmp = string.Empty;

            if (string.IsNullOrEmpty(_existingIncludeFile))
            {
                errorTmp = Logger.ExportSubConfig(outputFileDatalogConfiguration, Nodes, _keyId);
            }
            else
            {
                // The existing file is moved, not copied, so it no longer exists at its old path
                // and is deleted with the temporary tree once the container is built.
                File.Move(_existingIncludeFile, outputFileDatalogConfiguration);
            }
            return errorTmp;
        }

        protected override string WriteIpemotionConfigurationFile(string exportDirectory)
        {
            string outputFileIpemotionConfiguration = Path.Combine(exportDirectory, IpemotionConfigurationFileName);
            try
            {
                // save iszStream to disk:
                using (FileStream destination = File.Create(outputFileIpemotionConfiguration))
                {
                    // Rewinds the stream so the whole content is written even if it was read
                    // before.
                    IpemotionFileStream.Seek(0, SeekOrigin.Begin);
                    IpemotionFileStream.CopyTo(destination);
                }
            }
            catch (Exception e)
            {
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
        /// User files are added only when the registry option is set. Without an existing list, the
        /// base scan of active XCP nodes is used; otherwise each existing (source path, target
        /// name) pair is copied into userfiles.
        /// </summary>
        protected override string AddUserFiles(XmlDocument xmlDocument, XmlElement xmlFiles)
        {
            if (LoggerObject.RegistryOption_XetkBinaryScriptSupported)
            {
                if (_existingUserFiles == null || _existingUserFiles.Count == 0)
                {
                    return base.AddUserFiles(xmlDocument, xmlFiles);
                }
                AddUserFiles(_existingUserFiles);
            }
            return String.Empty;
        }
    }
}
