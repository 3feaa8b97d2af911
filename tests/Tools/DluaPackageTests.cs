/*
 * Has the host build update packages, then reads each one back as a bzip2-compressed tar to check
 * its contents. Entries unpacks every tar entry into a map from name to text. Md5 gives the
 * lowercase hex digest that the manifest's md5sum lines are compared against. One test calls the
 * display node's firmware hook on a project that names a firmware file; the other calls
 * DluaCreation.CreateDluaKeyFile directly with an absolute key path. Both expect datalog.dlu
 * first, then the payload stored under its bare file name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Host;
using EldeLio.Example;
using ICSharpCode.SharpZipLib.BZip2;
using ICSharpCode.SharpZipLib.Tar;
using NUnit.Framework;

namespace EldeLio.Tests.Tools
{
    /// <summary>Update packages (.dlua, tar.bz2): datalog.dlu names each file with its md5 sum; the tar holds bare file names.</summary>
    public class DluaPackageTests : DirectoryTests
    {
        /// <summary>
        /// Reads entries in archive order and keeps each name exactly as stored. Dictionary.Add
        /// throws on a repeated name, so a duplicate entry fails the test.
        /// </summary>
        private static Dictionary<string, string> Entries(string dlua)
        {
            var entries = new Dictionary<string, string>();
            using (var tar = new TarInputStream(new BZip2InputStream(File.OpenRead(dlua)), Encoding.UTF8))
            {
                for (TarEntry entry = tar.GetNextEntry(); entry != null; entry = tar.GetNextEntry())
                {
                    var content = new MemoryStream();
                    // Copies only the current entry's bytes, which are then decoded as UTF-8, so
                    // this fits text payloads such as the manifest and the test files.
                    tar.CopyEntryContents(content);
                    entries.Add(entry.Name, Encoding.UTF8.GetString(content.ToArray()));
                }
            }
            return entries;
        }

        private static string Md5(string text)
        {
            // Hashes the UTF-8 bytes and writes each of the 16 bytes as two lowercase hex digits,
            // 32 characters in all. This is the form the manifest's md5sum line is expected to
            // use.
            return string.Concat(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text)).Select(x => x.ToString("x2")));
        }

        [Test]
        public void DisplayFirmwarePackageListsTheFirmwareWithItsMd5()
        {
            string firmware = PathTo("display-fw.bin");
            File.WriteAllText(firmware, "firmware 1.4.2");
            File.WriteAllText(PathTo("project.xml"), $@"<project version=""18.2.0"">
  <node typeName=""DatalogConfiguration"" name=""Configuration"">
    <node typeName=""SystemLoggerArcos15"" name=""Logger 1"">
      <node typeName=""Displays"" name=""Displays"">
        <node typeName=""Display openABK"" name=""openABK"">
          <parameter name=""dluaFirmwareFile"" type=""string"">{firmware}</parameter>
          <parameter name=""dluaFirmwareVersion"" type=""string"">1.4.2</parameter>
        </node>
      </node>
    </node>
  </node>
</project>");
            // Reaches the display node by position, three first children deep, matching the
            // Logger, Displays and display nesting of the XML above; reordering the nodes breaks
            // it.
            IMalNode display = Program.Load(PathTo("project.xml")).ChildMalNodeList[0].ChildMalNodeList[0].ChildMalNodeList[0];
            string dlua = PathTo("display.dlua");

            // what the display's button FuncCreateEmbuSysFwDlua does with the file the user chose
            Assert.That(MalPlugIn.CallHook(display, "CreateEmbuSysFwDlua", dlua, display), Is.Empty);

            Dictionary<string, string> entries = Entries(dlua);
            // The expected keys form an ordered array, so the manifest must come before the
            // firmware, and the firmware must be stored without its folder.
            Assert.That(entries.Keys, Is.EqualTo(new[] { "datalog.dlu", "display-fw.bin" }));
            // Line endings are normalised first, so this comparison holds for CRLF or LF. The
            // version line must match the dluaFirmwareVersion parameter, and the md5sum must match
            // the firmware text.
            Assert.That(entries["datalog.dlu"].Replace("\r\n", "\n"), Is.EqualTo("<dlupdate>\n  <updatefiles>\n    <openabk>\n"
                + "      subtype=Display_EMBU-Sys_Candice\n      version=1.4.2\n      filename=display-fw.bin\n"
                + $"      md5sum={Md5("firmware 1.4.2")}\n    </openabk>\n  </updatefiles>\n</dlupdate>\n"));
        }

        [Test]
        public void KeyPackageStoresTheKeyFileWithoutItsFolder()
        {
            Directory.CreateDirectory(PathTo("out"));
            // The key file sits in an out subfolder, so the test can show that the folder part is
            // dropped inside the archive.
            File.WriteAllText(Path.Combine(TestDirectory, "out", "key.asc"), "KEY");
            string current = Environment.CurrentDirectory;
            // The current directory is switched only around the call and restored in finally, so a
            // throwing call does not leave later tests running in this test's directory.
            Environment.CurrentDirectory = TestDirectory;
            try
            {
                DluaCreation.CreateDluaKeyFile(PathTo("key.dlua"), Path.Combine(TestDirectory, "out", "key.asc"));
            }
            finally
            {
                Environment.CurrentDirectory = current;
            }

            Dictionary<string, string> entries = Entries(PathTo("key.dlua"));
            Assert.That(entries.Keys, Is.EqualTo(new[] { "datalog.dlu", "key.asc" }));
            // Unlike the display test, the manifest is not normalised here, so CRLF line endings
            // are expected literally.
            StringAssert.Contains($"filename=key.asc\r\n      md5sum={Md5("KEY")}\r\n", entries["datalog.dlu"]);
        }
    }
}
