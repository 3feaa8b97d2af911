/*
 * Container for certificate nodes. It adds one child per imported file and, during export, copies
 * each exportable certificate into a temporary folder together with a password file. When a
 * certificate asks for encryption, both files are encrypted with its key and the plain copies are
 * deleted. The Gpg instance is created lazily during the export through the container's GpgHelper,
 * which may be injected and otherwise defaults to GpgHelper. Only the last warning or exception
 * message is returned.
 */
using System;
using System.IO;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.GpgWrapper;

namespace EldeLio {
    public class SecOcCertificates : LoggerObject, ISupportSubConfig {
        public IGpgHelper GpgHelper { get; set; }

        public string ImportCertificateFile(string filename) {
            var node = MalNode.AddComponent("SecOCCertificate");
            if (node != null) {
                // The child is named after the file without its extension, so C:\certs\ecu1.p12
                // gives ecu1. A null node from AddComponent is skipped without notice.
                node.Name = Path.GetFileNameWithoutExtension(filename);
                ((SecOcCertificate)node.Extension).Filename = filename;
            }
            return string.Empty;
        }

        public string ImportCertificateFile(string[] filenames) {
            foreach (var filename in filenames) {
                var warning = ImportCertificateFile(filename);
                if (!string.IsNullOrEmpty(warning)) {
                    MalNode.AddStatusInformation(warning);
                }
            }
            return string.Empty;
        }

        public static string ExportCertificates(IMalNode certificatesNode, string tempDirCertificates) {
            if (certificatesNode == null || !certificatesNode.Active) {
                return string.Empty;
            }

            // Keeps only children whose extension is a SecOcCertificate and whose CanExport
            // returns true.
            var certificates = certificatesNode.ChildMalNodeList.Where(x => 
                x.Extension is SecOcCertificate && ((SecOcCertificate)x.Extension).CanExport()).Select(
                x => x.Extension as SecOcCertificate).ToList();
            if (certificates.Count <= 0) {
                return string.Empty;
            }

            certificatesNode.MalSystem.SetCurrentOperation(Configuration.Properties.Resources.CurrentOperationExportingCertificates);
            string warning = string.Empty;
            Gpg gpg = null;
            try {
                foreach (var certificate in certificates) {

                    var filename = Path.GetFileName(certificate.Filename);
                    if (string.IsNullOrEmpty(filename)) {
                        continue;
                    }
                    var tempFilename = Path.Combine(tempDirCertificates, filename);

                    // Files in the temp folder are keyed by bare file name, so when two
                    // certificates share a name only the first is copied and the later ones are
                    // skipped.
                    if (File.Exists(tempFilename)) {
                        continue;
                    }

                    File.Copy(certificate.Filename, tempFilename);
                    var passwordFilename = Path.Combine(tempDirCertificates, Path.GetFileNameWithoutExtension(filename) + ".pw.txt");
                    // For ecu1.p12 this writes ecu1.pw.txt, holding the trimmed password followed
                    // by a newline.
                    File.WriteAllText(passwordFilename, $"{certificate.Password.Trim()}\n");

                    if (certificate.EncryptionMode != SecOcCertificate.EncryptionModes.None) {
                        // Gpg is created on the first certificate that needs encryption. If
                        // creation returns null, that certificate's plain files are removed and
                        // the loop moves on; gpg stays null, so the next certificate that needs
                        // encryption tries again.
                        if (gpg == null && certificatesNode.Extension is SecOcCertificates) {
                            if (((SecOcCertificates)certificatesNode.Extension).GpgHelper == null) {
                                ((SecOcCertificates)certificatesNode.Extension).GpgHelper = new GpgHelper();
                            }
                            gpg = ((SecOcCertificates)certificatesNode.Extension).GpgHelper.CreateGpg();
                            if (gpg == null) {
                                File.Delete(tempFilename);
                                File.Delete(passwordFilename);
                                warning = $"Encryption could not be initialized; certificate '{filename}' was not exported.";
                                continue;
                            }
                        }
                        var keyFilename = certificate.EncryptionMode == SecOcCertificate.EncryptionModes.Custom
                            ? certificate.CustomKeyFile
                            : certificate.DefaultKeyFile;
                        // Each output gets a .gpg suffix, for example ecu1.p12.gpg and
                        // ecu1.pw.txt.gpg, and the plain files are deleted afterwards so only the
                        // encrypted copies remain.
                        gpg.EncryptFile(tempFilename, keyFilename, tempFilename + ".gpg");
                        gpg.EncryptFile(passwordFilename, keyFilename, passwordFilename + ".gpg");
                        File.Delete(tempFilename);
                        File.Delete(passwordFilename);
                    }
                }
            }
            catch (Exception ex) {
                // A failure while copying, writing or encrypting stops the remaining certificates,
                // and its message replaces any earlier warning.
                warning = ex.Message;
            }
            return warning;
        }
    }
}
