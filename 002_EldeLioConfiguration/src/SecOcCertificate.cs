/*
 * Licensed certificate entry whose file name, password, encryption mode and custom key file are
 * stored as parameters on its node. CheckConfiguration combines three checks: the certificate file
 * must exist, its file name should differ from that of every other active sibling, and when
 * encryption is on, the chosen key file must exist. DefaultKeyFile comes from the node's
 * description, and ExternalDefaultKeyName imports that key through a Gpg wrapper in the Tools
 * folder.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Acquisition.MalApiEx;
using CALVETIX.IPEmotion.Acquisition.Model.Extensions;
using CALVETIX.Shared.Base;
using CALVETIX.Shared.GpgWrapper;

namespace EldeLio {
    
    public class SecOcCertificate : LoggerObject, ILicensedFeature {
        public enum EncryptionModes {
            None,
            Default,
            Custom
        }

        public string LicenceIdentifier => "SECOC";

        public string Filename {
            get { return MalNode.GetParameter("filename").ToString(); }
            set { MalNode.SetParameter("filename", value); }
        }

        public string Password => MalNode.GetParameter("password").ToString();

        /// <summary>
        /// The stored parameter is cast straight to the enum, so its value must match None, Default
        /// or Custom.
        /// </summary>
        public EncryptionModes EncryptionMode => (EncryptionModes)MalNode.GetParameter("encryptionMode");

        public string CustomKeyFile => MalNode.GetParameter("customKeyFile").ToString();

        [ExcludeFromCodeCoverage]
        public string DefaultKeyFile {
            get {
                var malDescriptionEx = MalNode.MalDescription as IMalDescriptionEx;
                if (malDescriptionEx == null) {
                    return string.Empty;
                }
                return malDescriptionEx.DefaultGpgKeyFileName;
            }
        }

        [ExcludeFromCodeCoverage]
        public string ExternalDefaultKeyName {
            get {
                var folder = Path.GetDirectoryName(Application.ExecutablePath);
                if (folder == null) {
                    return string.Empty;
                }
                var gpg = new Gpg(Path.Combine(folder, "Tools"));
                return gpg.ImportKey(DefaultKeyFile);
            }
        }

        private ConfigurationState CheckCertificateUnique() {
            // Only the file name part is compared, so x\cert.pem and y\cert.pem clash. The cast
            // expects every sibling to carry a SecOcCertificate extension. A clash is raised as a
            // warning, not an error.
            var conflict = MalNode.ParentMalNode.ChildMalNodeList.Any(x => x.Active && x != MalNode && Path.GetFileName(((SecOcCertificate)x.Extension).Filename) == Path.GetFileName(Filename));
            return ManageWarningStatus(UniqueStatusId.WarningCertificateFileNotUnique, Configuration.Properties.Resources.WarningCertificateFileNotUnique, conflict);
        }

        private ConfigurationState CheckCertificateFileName() {
            // An empty name fails here without touching the file system.
            var conflict = string.IsNullOrEmpty(Filename) || !File.Exists(Filename);
            return ManageErrorStatus(UniqueStatusId.ErrorCertificateFileNotFound, Configuration.Properties.Resources.ErrorCertificateFileNotFound, conflict);
        }

        private ConfigurationState CheckKeyFileName() {
            // Mode None never conflicts. Custom checks CustomKeyFile and Default checks
            // DefaultKeyFile, which is empty when the description is not an IMalDescriptionEx, and
            // File.Exists returns false for an empty path.
            var conflict = EncryptionMode != EncryptionModes.None && !File.Exists(EncryptionMode == EncryptionModes.Custom ? CustomKeyFile : DefaultKeyFile);
            return ManageErrorStatus(UniqueStatusId.ErrorKeyFileNotFound, Configuration.Properties.Resources.ErrorKeyFileNotFound, conflict);
        }

        /// <summary>
        /// Results are ORed, so any error or warning from the three checks stays in the returned
        /// flags.
        /// </summary>
        public override ConfigurationState CheckConfiguration() {
            var result = ConfigurationState.Ok;
            result |= CheckCertificateFileName();
            result |= CheckCertificateUnique();
            result |= CheckKeyFileName();
            return result;
        }

    }
}
