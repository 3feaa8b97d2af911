/*
 * Unpacks a gzip-compressed tar container into a fresh temporary directory, then answers path
 * queries about known subfolders of the extracted tree. Import clears any earlier extraction,
 * creates the directory and extracts in two passes. The first pass checks every entry name against
 * the target folder. The second pass extracts while a progress handler records each entry's name
 * and modification time, so the extracted files get those times back. The query methods read
 * TempDir, so they return empty values until Import has run. CleanUp, which the finalizer also
 * calls, deletes the directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;


namespace EldeLio.Configuration.HelperClasses
{
  public class DataLogContainerReader
  {
    /// <summary>
    /// Filled by the progress handler during one extraction and emptied before and after it; it
    /// holds entry names relative to the destination folder together with their archive times.
    /// </summary>
    private readonly List<Tuple<string, DateTime>> _fileDateTimes = new List<Tuple<string, DateTime>>();
    public string ContainerFileName { get; private set; }
    public string TempDir { get; private set; }

    private void ta_ProgressMessageHandler(ICSharpCode.SharpZipLib.Tar.TarArchive archive, ICSharpCode.SharpZipLib.Tar.TarEntry entry, string message)
    {
      //Expect a progress message after each file extraction, and save to _fileDateTimes
      string fileName = entry.Name;
      DateTime dateTime = entry.ModTime;
      _fileDateTimes.Add(new Tuple<string, DateTime>(fileName, dateTime));
    }

    private static string CreateTemporaryDirectory()
    {
      // GetTempFileName creates an empty file with a unique name; deleting that file and creating
      // a directory under the same name reuses the unique name.
      string tempFileName = System.IO.Path.GetTempFileName();
      //Because not a file but a directory...
      System.IO.File.Delete(tempFileName);
      System.IO.Directory.CreateDirectory(tempFileName);
      return tempFileName;
    }

    private static void EnsureEntriesInsideFolder(String gzArchiveName, String destFolder)
    {
      // The trailing separator keeps a sibling such as C:\temp\abc2 from passing a prefix test
      // against C:\temp\abc.
      string baseDir = Path.GetFullPath(destFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
      using (Stream inStream = File.OpenRead(gzArchiveName))
      using (var gzipStream = new ICSharpCode.SharpZipLib.GZip.GZipInputStream(inStream))
      using (var tarStream = new ICSharpCode.SharpZipLib.Tar.TarInputStream(gzipStream))
      {
        ICSharpCode.SharpZipLib.Tar.TarEntry entry;
        while ((entry = tarStream.GetNextEntry()) != null)
        {
          string name = (entry.Name ?? string.Empty).Replace('/', Path.DirectorySeparatorChar);
          // A rooted entry name loses its root, so it is resolved under the destination and not at
          // its absolute location.
          if (Path.IsPathRooted(name))
            name = name.Substring(Path.GetPathRoot(name).Length);
          string fullPath = Path.GetFullPath(Path.Combine(baseDir, name));
          // GetFullPath resolves ".." segments, and any entry that lands outside the folder throws
          // before extraction starts, so a rejected archive leaves nothing extracted. The second
          // test accepts an entry that resolves to the folder itself.
          if (!fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase) &&
              !string.Equals(fullPath + Path.DirectorySeparatorChar, baseDir, StringComparison.OrdinalIgnoreCase))
            throw new InvalidDataException("Archive entry outside of target folder: " + entry.Name);
        }
      }
    }

    private void ExtractTarGz(String gzArchiveName, String destFolder)
    {
      EnsureEntriesInsideFolder(gzArchiveName, destFolder);
      using (Stream inStream = File.OpenRead(gzArchiveName))
      {
        _fileDateTimes.Clear();
        using (var gzipStream = new ICSharpCode.SharpZipLib.GZip.GZipInputStream(inStream))
        {
          //Store File Names with correct Date from Container Creation and Add an additional Event Listener
          using (var tarArchive = ICSharpCode.SharpZipLib.Tar.TarArchive.CreateInputTarArchive(gzipStream))
          {
            // Timestamp restoring depends on the list this handler fills, so the handler has to be
            // attached before ExtractContents runs.
            tarArchive.ProgressMessageEvent += ta_ProgressMessageHandler;
            tarArchive.ExtractContents(destFolder);
            tarArchive.ListContents();
            foreach (Tuple<string, DateTime> _fileDateTime in _fileDateTimes)
            {
              if (!string.IsNullOrEmpty(_fileDateTime.Item1))
              {
                // Directory entries fail the File.Exists check and keep their time. The archive
                // times are treated as UTC and written as local time.
                string fullPath = destFolder + '\\' + _fileDateTime.Item1;
                DateTime dateTime = _fileDateTime.Item2;
                TimeZoneInfo localZone = TimeZoneInfo.Local;
                dateTime = TimeZoneInfo.ConvertTimeFromUtc(dateTime, localZone);
                if (File.Exists(fullPath))
                  File.SetLastWriteTime(fullPath, dateTime);
              }
            }
          }
        }
      }
      _fileDateTimes.Clear();
    }

    public string Import(string filename)
    {
      if (string.IsNullOrEmpty(filename) || !System.IO.File.Exists(filename))
        return string.Empty;
      try
      {
        // Removes the directory of a previous import before TempDir is replaced, so one reader
        // keeps at most one extraction on disk.
        CleanUp();
        ContainerFileName = filename;
        TempDir = CreateTemporaryDirectory();

        ExtractTarGz(filename, TempDir);

        return TempDir;
      }
      catch
      {
        // Any failure, including a rejected entry, returns an empty string. TempDir still names
        // the new directory, so CleanUp removes whatever was written.
        return string.Empty;
      }
    }

    ~DataLogContainerReader()
    {
      this.CleanUp();
    }

    public void CleanUp()
    {
      if (string.IsNullOrEmpty(TempDir) || !System.IO.Directory.Exists(TempDir))
        return;
      try
      {
        System.IO.Directory.Delete(TempDir, true);
      }
      catch (Exception)
      {
        // ignored
      }
    }

    public List<string> GetUserFiles()
    {
      if (string.IsNullOrEmpty(TempDir) || !System.IO.Directory.Exists(TempDir))
        return new List<string>();
      string path = System.IO.Path.Combine(TempDir, "userfiles");
      if (!System.IO.Directory.Exists(path))
        return new List<string>();

      // Lists only the files directly inside userfiles, not those in its subfolders.
      return System.IO.Directory.GetFiles(path).ToList();
    }

    public string GetOpenAbkLayoutFileName()
    {
      if (string.IsNullOrEmpty(TempDir) || !System.IO.Directory.Exists(TempDir))
        return string.Empty;
      string filePath = System.IO.Path.Combine(TempDir, "deviceconf", "openabk", "Display_EMBU-Sys_EMBU-Chart");
      if (!System.IO.File.Exists(filePath))
        return string.Empty;

      return filePath;
    }

    public string GetPathDatalogIsf()
    {
      if (string.IsNullOrEmpty(TempDir) || !System.IO.Directory.Exists(TempDir))
        return string.Empty;
      if (!System.IO.File.Exists(System.IO.Path.Combine(TempDir, "toolconf", "datalog.isf")))
        return string.Empty;

      return System.IO.Path.Combine(TempDir, "toolconf", "datalog.isf");
    }

    public List<string> GetPathDatabaseFiles()
    {
      if (string.IsNullOrEmpty(TempDir) || !System.IO.Directory.Exists(TempDir))
        return new List<string>();
      string path = System.IO.Path.Combine(TempDir, "descriptionfiles");
      if (!System.IO.Directory.Exists(path))
        return new List<string>();

      return System.IO.Directory.GetFiles(path).ToList();
    }

    public string GetPathDatabase
    {
      // Composes the path without checking that Import ran or that the folder exists, unlike the
      // methods around it.
      get { return System.IO.Path.Combine(TempDir, "descriptionfiles"); }
    }

    public string GetIszFilePath()
    {
      if (string.IsNullOrEmpty(TempDir) || !System.IO.Directory.Exists(TempDir))
        return string.Empty;
      System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(System.IO.Path.Combine(TempDir, "toolconf"));
      System.IO.FileInfo[] isz = di.GetFiles("*.isz");
      // A path is returned only when exactly one .isz file exists in toolconf; none or several
      // give an empty string.
      if (isz.Length != 1)
        return string.Empty;

      return isz[0].FullName;
    }

    public string GetCfgincludeFilePath()
    {
      if (string.IsNullOrEmpty(TempDir) || !System.IO.Directory.Exists(TempDir))
        return string.Empty;
      System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(System.IO.Path.Combine(TempDir, "deviceconf", "datalog"));
      System.IO.FileInfo[] cfginclude = di.GetFiles("*.cfginclude");
      // Same rule as for the .isz file: exactly one .cfginclude file in deviceconf\datalog,
      // otherwise an empty string.
      if (cfginclude.Length != 1)
        return string.Empty;

      return cfginclude[0].FullName;
    }
  }
}
