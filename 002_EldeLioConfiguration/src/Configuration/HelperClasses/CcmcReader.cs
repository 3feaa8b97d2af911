/*
 * Unpacks a gzip-compressed tar archive into a new temporary folder and then hands out paths to
 * known files inside it. Import deletes the folder from any earlier import, creates a fresh one,
 * checks every entry path against it and only then extracts. The folder path is kept in
 * _tempfolder and shared by CleanUp and the getters. The getters give empty results when no import
 * has run or the folder is gone, so they must be called before CleanUp.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;

namespace EldeLio.Configuration.HelperClasses
{
    [ExcludeFromCodeCoverage]
    public class CcmcReader
    {
        /// <summary>
        /// Extraction folder of the last Import; empty until the first import, and still set after
        /// CleanUp even though the folder no longer exists, which is why every reader also checks
        /// Directory.Exists.
        /// </summary>
        private string _tempfolder = string.Empty;

        /// <summary>
        /// Reads the whole archive once without writing anything and throws InvalidDataException on
        /// the first entry that would resolve outside destFolder, so extraction only starts for an
        /// archive whose every entry stays inside.
        /// </summary>
        private static void CheckTarGzEntries(string gzArchiveName, string destFolder)
        {
            string destRoot = Path.GetFullPath(destFolder);
            // The trailing separator stops the prefix test from accepting a sibling folder: with
            // root C:\t\abc and no separator, C:\t\abcd\x would pass.
            if (!destRoot.EndsWith(Path.DirectorySeparatorChar.ToString()))
                destRoot += Path.DirectorySeparatorChar;

            using (Stream inStream = File.OpenRead(gzArchiveName))
            using (Stream gzipStream = new GZipInputStream(inStream))
            using (TarInputStream tarStream = new TarInputStream(gzipStream))
            {
                TarEntry entry;
                while ((entry = tarStream.GetNextEntry()) != null)
                {
                    string name = entry.Name;
                    // A rooted entry name is made relative by removing its root, so "/etc/x" is
                    // checked as "etc/x" under destRoot.
                    if (Path.IsPathRooted(name))
                        name = name.Substring(Path.GetPathRoot(name).Length);
                    name = name.Replace('/', Path.DirectorySeparatorChar);
                    // GetFullPath collapses ".." segments, so "a/../../x" under C:\t\d\ becomes
                    // C:\t\x, which fails the prefix test below.
                    string target = Path.GetFullPath(Path.Combine(destRoot, name));
                    // The second condition accepts an entry that resolves to the destination
                    // folder itself, such as ".", whose full path C:\t\d lacks the trailing
                    // separator.
                    if (!target.StartsWith(destRoot, StringComparison.OrdinalIgnoreCase) &&
                        !string.Equals(target + Path.DirectorySeparatorChar, destRoot, StringComparison.OrdinalIgnoreCase))
                        throw new InvalidDataException(@"Archive entry '" + entry.Name + @"' lies outside the destination folder.");
                }
            }
        }

        private static void ExtractTarGz(string gzArchiveName, string destFolder)
        {
            // The archive is opened twice: once here for the path check and again below for the
            // actual extraction.
            CheckTarGzEntries(gzArchiveName, destFolder);

            Stream inStream = File.OpenRead(gzArchiveName);
            Stream gzipStream = new GZipInputStream(inStream);

            TarArchive tarArchive = TarArchive.CreateInputTarArchive(gzipStream);
            tarArchive.ExtractContents(destFolder);
            tarArchive.Close();

            gzipStream.Close();
            inStream.Close();
        }

        private static string CreateTemporaryDirectory()
        {
            // GetTempFileName creates a uniquely named empty file; deleting it and creating a
            // directory under the same name gives a unique folder.
            string tempDirectory = Path.GetTempFileName();
            File.Delete(tempDirectory);
            Directory.CreateDirectory(tempDirectory);
            return tempDirectory;
        }

        public string Import(string filename)
        {
            // Removes the previous extraction first, so repeated imports do not leave earlier
            // folders behind.
            CleanUp();
            _tempfolder = CreateTemporaryDirectory();
            ExtractTarGz(filename, _tempfolder);
            return _tempfolder;
        }

        public void CleanUp()
        {
            if (string.IsNullOrEmpty(_tempfolder) || !Directory.Exists(_tempfolder))
                return;

            // Any failure while deleting is swallowed, so the folder can remain on disk after
            // CleanUp returns.
            try
            {
                Directory.Delete(_tempfolder, true);
            }
            catch (Exception)
            {}
        }

        /// <summary>
        /// Returns an empty string if the file does not exist
        /// </summary>
        public string GetOpenAbkLayoutFileName()
        {
            if (string.IsNullOrEmpty(_tempfolder) || !Directory.Exists(_tempfolder))
                return string.Empty;
            string filename = Path.Combine(_tempfolder, @"deviceconf", @"openabk", @"Display_EMBU-Sys_EMBU-Chart");
            return File.Exists(filename) ? filename : string.Empty;
        }

        /// <summary>
        /// Returns the full path of 'datalog.isf' in 'toolconf', or an empty string if it does not exist
        /// </summary>
        public string GetPathDatalogIsf()
        {
            if (string.IsNullOrEmpty(_tempfolder) || !Directory.Exists(_tempfolder))
                return string.Empty;
            var path = Path.Combine(_tempfolder, @"toolconf", @"datalog.isf");
            return File.Exists(path) ? path : string.Empty;
        }

        /// <summary>
        /// Returns a list of the full paths of the files in 'descriptionfiles' 
        /// </summary>
        public List<string> GetPathDatabaseFiles()
        {
            if (string.IsNullOrEmpty(_tempfolder) || !Directory.Exists(_tempfolder))
                return new List<string>();
            // Only files directly inside descriptionfiles are listed, not subfolders;
            // Directory.GetFiles throws if that folder is missing from the archive.
            return new List<string>(Directory.GetFiles(Path.Combine(_tempfolder, @"descriptionfiles")));
        }
    }
}
