/*
 * A command-line helper for installing and uninstalling on Windows, driven by a switch in args[0].
 * It renames or deletes shortcut files and folders in shell special folders, prunes registry
 * values that point at missing or emptied directories, and applies XML templates to configuration
 * files. It also edits, deletes or moves XML nodes, copies, moves, overwrites or deletes files by
 * wildcard, copies a UserData folder into data directories found through the registry, writes a
 * language DWORD and resumes the ngen queue. Main first opens an optional append-mode log named by
 * a registry value, then dispatches; with no arguments it runs the template path from Install.xml
 * next to the executable. The static debugWriter is shared by every method through WriteDebugLine
 * and is closed at the end of Main, and every branch sits inside a try/catch, so failures are at
 * most logged and never escape the process.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Security.Principal;

namespace UninstallHelper
{
    static class Program
    {
        /// <summary>
        /// Log writer shared by all methods; null means logging is off. Main sets it once from the
        /// registry, and WriteDebugLine checks it before every write, so callers may log without
        /// checking it themselves.
        /// </summary>
        static StreamWriter debugWriter = null;

        /// <summary>
        /// P/Invoke into shell32: fills lpszPath with the path of the special folder selected by
        /// the CSIDL number nFolder; fCreate false means a missing folder is not created. The
        /// boolean result is never checked by the callers here.
        /// </summary>
        [DllImport("shell32.dll")]
        static extern bool SHGetSpecialFolderPath(IntPtr hwndOwner, [Out] StringBuilder lpszPath, int nFolder, bool fCreate);

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                // Logging is switched on only when this HKLM key exists and holds an "Install"
                // value; the key is opened read-only and closed after use.
                RegistryKey debugKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\CALVETIX\DEBUG", false);
                if (debugKey != null)
                {
                    object debugValue = debugKey.GetValue("Install");
                    if (debugValue != null)
                    {
                        try
                        {
                            string debugPath = debugValue.ToString();
                            // The value is taken as a log file path and opened in append mode, so
                            // successive runs add to one file; every argument is written first so
                            // the log shows which command was run.
                            debugWriter = new StreamWriter(debugPath, true);
                            foreach (string arg in args)
                            {
                                WriteDebugLine(arg);
                            }
                        }
                        catch
                        {
                            // If the log cannot be opened (bad path, no access), logging stays
                            // disabled and the command still runs.
                            debugWriter = null;
                        }
                    }
                    debugKey.Close();
                }

                // A null array and an empty array are treated alike: both select the stand-alone
                // template configuration read from Install.xml.
                if (args == null)
                {
                    XmlConfigWithoutArgs();
                }
                else if (args.Length < 1)
                {
                    XmlConfigWithoutArgs();
                }
                else if (args[0].Equals("/LNKD", StringComparison.OrdinalIgnoreCase))
                {
                    // /LNKD name [newName]: handles name.lnk in two shell special folders in turn.
                    // With newName the shortcut is copied over newName.lnk and the original
                    // deleted, which amounts to a rename; without it the shortcut is only deleted.
                    // args[1] is required, and when it is missing the IndexOutOfRangeException
                    // ends the run through the outer catch. The 260-character buffer is the
                    // MAX_PATH size the API writes into.
                    StringBuilder path = new StringBuilder(260);
                    SHGetSpecialFolderPath(IntPtr.Zero, path, 0x0019, false);
                    string lnkPath = path.ToString();
                    // The separator is added only when absent, e.g. "C:\Folder" and args[1] "Tool"
                    // give "C:\Folder\Tool.lnk".
                    if (!lnkPath.EndsWith(Path.DirectorySeparatorChar.ToString())) lnkPath += Path.DirectorySeparatorChar;
                    lnkPath += args[1];
                    lnkPath += @".lnk";
                    if (File.Exists(lnkPath))
                    {
                        // Each folder has its own try, so a failed copy or delete in the first
                        // folder does not stop the second folder from being processed.
                        try
                        {
                            if (args.Length > 2)
                            {
                                // The new name is built from the same folder path, so the renamed
                                // shortcut stays in the folder it came from.
                                string targetLnkPath = path.ToString();
                                if (!targetLnkPath.EndsWith(Path.DirectorySeparatorChar.ToString())) targetLnkPath += Path.DirectorySeparatorChar;
                                targetLnkPath += args[2];
                                targetLnkPath += @".lnk";
                                File.Copy(lnkPath, targetLnkPath, true);
                            }
                            File.Delete(lnkPath);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // A fresh buffer for the second special folder; the rename-or-delete steps
                    // below are the same as above.
                    path = new StringBuilder(260);
                    SHGetSpecialFolderPath(IntPtr.Zero, path, 0x0010, false);
                    lnkPath = path.ToString();
                    if (!lnkPath.EndsWith(Path.DirectorySeparatorChar.ToString())) lnkPath += Path.DirectorySeparatorChar;
                    lnkPath += args[1];
                    lnkPath += @".lnk";
                    if (File.Exists(lnkPath))
                    {
                        try
                        {
                            if (args.Length > 2)
                            {
                                string targetLnkPath = path.ToString();
                                if (!targetLnkPath.EndsWith(Path.DirectorySeparatorChar.ToString())) targetLnkPath += Path.DirectorySeparatorChar;
                                targetLnkPath += args[2];
                                targetLnkPath += @".lnk";
                                File.Copy(lnkPath, targetLnkPath, true);
                            }
                            File.Delete(lnkPath);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else if (args[0].Equals("/LNKS", StringComparison.OrdinalIgnoreCase))
                {
                    // /LNKS name [newName]: the same idea for a subfolder named args[1] in two
                    // other special folders. With newName, and only when no folder of that name
                    // exists yet, the folder is moved to newName and a sibling file name.lnk, if
                    // present, is moved to newName.lnk.
                    StringBuilder path = new StringBuilder(260);
                    SHGetSpecialFolderPath(IntPtr.Zero, path, 0x0017, false);
                    string lnkPath = path.ToString();
                    if (!lnkPath.EndsWith(Path.DirectorySeparatorChar.ToString())) lnkPath += Path.DirectorySeparatorChar;
                    lnkPath += args[1];
                    // Only an existing folder is touched; a missing one in either special folder
                    // is silently skipped.
                    if (Directory.Exists(lnkPath))
                    {
                        try
                        {
                            if (args.Length > 2)
                            {
                                string targetDirectory = path.ToString();
                                if (!targetDirectory.EndsWith(Path.DirectorySeparatorChar.ToString())) targetDirectory += Path.DirectorySeparatorChar;
                                targetDirectory += args[2];
                                if (!Directory.Exists(targetDirectory))
                                {
                                    Directory.Move(lnkPath, targetDirectory);
                                    // The shortcut file lying beside the folder follows the rename
                                    // by copy-then-delete, so folder and shortcut keep matching
                                    // names.
                                    if (File.Exists(lnkPath + ".lnk"))
                                    {
                                        File.Copy(lnkPath + ".lnk", targetDirectory + ".lnk", true);
                                        File.Delete(lnkPath + ".lnk");
                                    }
                                }
                            }
                            // Without newName, or when newName already exists, the folder is
                            // removed with all its contents. After a successful move the old path
                            // no longer exists, so this call throws and the empty catch absorbs
                            // it, leaving the moved folder in place.
                            Directory.Delete(lnkPath, true);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // Second special folder, handled with the same steps as the first.
                    path = new StringBuilder(260);
                    SHGetSpecialFolderPath(IntPtr.Zero, path, 0x0002, false);
                    lnkPath = path.ToString();
                    if (!lnkPath.EndsWith(Path.DirectorySeparatorChar.ToString())) lnkPath += Path.DirectorySeparatorChar;
                    lnkPath += args[1];
                    if (Directory.Exists(lnkPath))
                    {
                        try
                        {
                            if (args.Length > 2)
                            {
                                string targetDirectory = path.ToString();
                                if (!targetDirectory.EndsWith(Path.DirectorySeparatorChar.ToString())) targetDirectory += Path.DirectorySeparatorChar;
                                targetDirectory += args[2];
                                if (!Directory.Exists(targetDirectory))
                                {
                                    Directory.Move(lnkPath, targetDirectory);
                                    if (File.Exists(lnkPath + ".lnk"))
                                    {
                                        File.Copy(lnkPath + ".lnk", targetDirectory + ".lnk", true);
                                        File.Delete(lnkPath + ".lnk");
                                    }
                                }
                            }
                            Directory.Delete(lnkPath, true);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else if (args[0].Equals("/HKEYLKMCLR", StringComparison.OrdinalIgnoreCase))
                {
                    // /HKEYLKMCLR keyPath [filePattern]: opens HKLM\keyPath writable and cleans
                    // each direct subkey through ClearRegistry, passing the pattern or an empty
                    // string when none is given. A missing key means nothing is done.
                    RegistryKey regKey = Registry.LocalMachine.OpenSubKey(args[1], true);
                    if (regKey != null)
                    {
                        try
                        {
                            string[] subKeyNames = regKey.GetSubKeyNames();
                            foreach (string subKeyName in subKeyNames)
                            {
                                RegistryKey subKey = regKey.OpenSubKey(subKeyName, true);
                                if (subKey != null)
                                {
                                    if (args.Length > 2)
                                    {
                                        ClearRegistry(subKey, args[2]);
                                    }
                                    else
                                    {
                                        ClearRegistry(subKey, string.Empty);
                                    }
                                    // After cleaning, a direct subkey left with no values is
                                    // deleted. DeleteSubKey throws when that key still has child
                                    // keys; the exception reaches the catch below and the
                                    // remaining subkeys are not visited.
                                    string[] valueNames = subKey.GetValueNames();
                                    if (valueNames.Length < 1)
                                    {
                                        // The handle is closed before the key is deleted, since
                                        // the open subkey is not needed for the deletion.
                                        subKey.Close();
                                        regKey.DeleteSubKey(subKeyName);
                                        continue;
                                    }
                                    subKey.Close();
                                }
                            }
                            regKey.Close();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else if (args[0].Equals("/MSG", StringComparison.OrdinalIgnoreCase))
                {
                    // /MSG text [caption]: shows a message box with the text and, if given, a
                    // caption; with only the switch nothing is shown.
                    try
                    {
                        if (args.Length > 2)
                        {
                            System.Windows.Forms.MessageBox.Show(args[1], args[2]);
                        }
                        else if (args.Length > 1)
                        {
                            System.Windows.Forms.MessageBox.Show(args[1]);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (args[0].Equals("/XML_CONFIG", StringComparison.OrdinalIgnoreCase))
                {
                    // /XML_CONFIG templatePath applicationDir [commonDir [programDir]]: applies
                    // the template sections to the given target roots, see XmlConfig.
                    XmlConfig(args);
                }
                else if (args[0].Equals("/XMLEDIT", StringComparison.OrdinalIgnoreCase))
                {
                    // /XMLEDIT file node... value: walks the node path, creating missing nodes,
                    // and overwrites the text of the last node.
                    XmlEdit(args, false);
                }
                else if (args[0].Equals("/XMLADD", StringComparison.OrdinalIgnoreCase))
                {
                    // /XMLADD file node... value: like /XMLEDIT, but appends a new last node when
                    // the existing one holds a different value.
                    XmlEdit(args, true);
                }
                else if (args[0].Equals("/XMLDELETE", StringComparison.OrdinalIgnoreCase))
                {
                    // /XMLDELETE file node... value: removes the first last-level node whose text
                    // equals the value.
                    XmlDelete(args);
                }
                else if (args[0].Equals("/XML_MOVE", StringComparison.OrdinalIgnoreCase))
                {
                    // /XML_MOVE dir pattern nodePath targetPath [attrName attrValue]: moves a node
                    // to a new parent in every matching file.
                    XmlMove(args);
                }
                else if (args[0].Equals("/COPYFILES", StringComparison.OrdinalIgnoreCase))
                {
                    // /COPYFILES pattern sourceDir [targetDir]: copies matching files without
                    // overwriting.
                    CopyFiles(args);
                }
                else if (args[0].Equals("/MOVEFILES", StringComparison.OrdinalIgnoreCase))
                {
                    // /MOVEFILES pattern sourceDir [targetDir]: moves matching files, then removes
                    // an emptied source directory.
                    MoveFiles(args);
                }
                else if (args[0].Equals("/OVERWRITEFILES", StringComparison.OrdinalIgnoreCase))
                {
                    // /OVERWRITEFILES pattern sourceDir [targetDir]: copies matching files with
                    // overwrite, then deletes the sources.
                    OverwriteFiles(args);
                }
                else if (args[0].Equals("/DELETEFILES", StringComparison.OrdinalIgnoreCase))
                {
                    // /DELETEFILES pattern [dir]: deletes matching files from the directory, or
                    // from the executable's directory when none is given.
                    DeleteFiles(args);
                }
                else if (args[0].Equals("/COPYUSERDATA", StringComparison.OrdinalIgnoreCase))
                {
                    // /COPYUSERDATA key valueName [versionsKey]: copies the UserData folder beside
                    // the executable into data directories found through HKLM.
                    CopyUserData(args);
                }
                else if (args[0].Equals("/LANGUAGE_CODE", StringComparison.OrdinalIgnoreCase))
                {
                    // /LANGUAGE_CODE culture keyPath: writes a language DWORD under an existing
                    // HKCU key.
                    RegisterLanguageCode(args);
                }
                else if (args[0].Equals("/NGENR", StringComparison.OrdinalIgnoreCase))
                {
                    // /NGENR [frameworkFolder]: builds
                    // %windir%\Microsoft.NET\Framework\<folder>\ngen.exe, using "v4.0.30319" as
                    // the folder when none is given, and runs it with "queue continue" only if
                    // that file exists.
                    try
                    {
                        string frameworkRootPath = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
                        if (!frameworkRootPath.EndsWith(Path.DirectorySeparatorChar.ToString())) frameworkRootPath += Path.DirectorySeparatorChar;
                        frameworkRootPath += @"Microsoft.NET";
                        frameworkRootPath += Path.DirectorySeparatorChar;
                        frameworkRootPath += @"Framework";
                        frameworkRootPath += Path.DirectorySeparatorChar;
                        string ngenExePath;
                        if (args.Length > 1)
                        {
                            ngenExePath = frameworkRootPath + args[1];
                        }
                        else
                        {
                            ngenExePath = frameworkRootPath + @"v4.0.30319";
                        }
                        ngenExePath += Path.DirectorySeparatorChar;
                        ngenExePath += @"ngen.exe";
                        if (File.Exists(ngenExePath))
                        {
                            // UseShellExecute together with a hidden window style starts ngen
                            // without a visible console; Process.Start returns at once, so this
                            // helper can exit while ngen keeps working.
                            System.Diagnostics.ProcessStartInfo processInfo = new System.Diagnostics.ProcessStartInfo(ngenExePath, "queue continue");
                            processInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                            processInfo.UseShellExecute = true;
                            System.Diagnostics.Process.Start(processInfo);
                            WriteDebugLine("NgenQueque continued");
                        }
                    }
                    catch (Exception ex)
                    {
                        WriteDebugLine("NgenGlobalException: " + ex.ToString());
                    }
                }

                // Closing flushes the buffered log lines; StreamWriter does not auto-flush by
                // default, so lines still in its buffer are not written unless this runs.
                if (debugWriter != null) debugWriter.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <returns>true if subkey should be deleted</returns>
        static bool ClearRegistry(RegistryKey regKey, string fileName)
        {
            // Depth-first: child keys are cleaned before this key's own values, so a child whose
            // values were all removed can be deleted here. The result tells the caller whether
            // this key lost at least one value.
            try
            {
                string[] subKeyNames = regKey.GetSubKeyNames();
                foreach (string subKeyName in subKeyNames)
                {
                    RegistryKey subKey = regKey.OpenSubKey(subKeyName, true);
                    if (subKey != null)
                    {
                        // A child is deleted only when its own call removed a value and it now
                        // holds no values; a child that only lost grandchildren returns false and
                        // is kept even if it is empty.
                        if (ClearRegistry(subKey, fileName))
                        {
                            string[] valueNames = subKey.GetValueNames();
                            // Value names are read before the close so the emptiness check can be
                            // done on a released handle.
                            subKey.Close();
                            if (valueNames.Length < 1)
                            {
                                regKey.DeleteSubKey(subKeyName);
                            }
                        }
                        else
                            subKey.Close();
                    }
                }
                string[] names = regKey.GetValueNames();
                bool needDelete = false;
                foreach (string name in names)
                {
                    object val = regKey.GetValue(name);
                    if (val != null)
                    {
                        MatchCollection collSegments = Regex.Matches(name, "\\d{1,}");
                        if (collSegments.Count == 4)
                        {
                            int u;
                            // Each run holds only digits, so TryParse fails only on int overflow:
                            // "1.2.3.99999999999" is skipped and its value kept.
                            if (int.TryParse(collSegments[1].Value, out u) && int.TryParse(collSegments[2].Value, out u) && int.TryParse(collSegments[3].Value, out u) && int.TryParse(collSegments[0].Value, out u))
                            {
                                string directory = val.ToString();
                                if (!directory.EndsWith(Path.DirectorySeparatorChar.ToString())) directory += Path.DirectorySeparatorChar;
                                // A trailing separator is appended first; a directory that no
                                // longer exists makes its value stale, so the value is dropped and
                                // the key is flagged as changed.
                                if (!Directory.Exists(directory))
                                {
                                    regKey.DeleteValue(name);
                                    needDelete = true;
                                    continue;
                                }
                                // With a file pattern, an existing directory that holds no file
                                // matching it is also stale. Example: pattern "App.exe" and a
                                // directory with only log files leads to the value being deleted
                                // and the directory removed recursively.
                                if (!string.IsNullOrEmpty(fileName))
                                {
                                    DirectoryInfo dirInfo = new DirectoryInfo(directory);
                                    FileInfo[] fileInfos = dirInfo.GetFiles(fileName);
                                    if (fileInfos.Length < 1)
                                    {
                                        regKey.DeleteValue(name);
                                        if (Directory.Exists(directory))
                                            Directory.Delete(directory, true);
                                        needDelete = true;
                                    }
                                }
                            }
                        }
                    }
                }
                // True when at least one value of this key was deleted; the parent then checks
                // whether the key is empty.
                return needDelete;
            }
            catch
            {
                // Any registry or IO error reports the key as unchanged, so the caller keeps it.
                return false;
            }
        }

        static void XmlConfigWithoutArgs()
        {
            // Reads Install.xml beside the executable and takes the target directories from
            // Settings/StandAlone, whose element names are lower camel case, then forwards them to
            // XmlConfig as if they had been given on the command line.
            try
            {
                Assembly exeAssembly = Assembly.GetExecutingAssembly();
                string xmlPath = Path.GetDirectoryName(exeAssembly.Location);
                if (!xmlPath.EndsWith(Path.DirectorySeparatorChar.ToString())) xmlPath += Path.DirectorySeparatorChar;
                xmlPath += "Install.xml";
                if (!File.Exists(xmlPath))
                {
                    WriteDebugLine("XmlConfigWithoutArgs-File: " + xmlPath);
                    return;
                }

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(xmlPath);
                XmlNode settingsNode = xmlDoc.SelectSingleNode("Settings");
                if (settingsNode == null)
                {
                    WriteDebugLine("XmlConfigWithoutArgs-Wrong format");
                    return;
                }

                XmlNode standAloneNode = settingsNode.SelectSingleNode("StandAlone");
                if (standAloneNode == null)
                {
                    WriteDebugLine("XmlConfigWithoutArgs-StandAlone missing");
                    return;
                }
                XmlNode applicationDataNode = standAloneNode.SelectSingleNode("applicationData");
                if (applicationDataNode == null)
                {
                    WriteDebugLine("XmlConfigWithoutArgs-AppplicationData missing");
                    return;
                }
                // applicationData is required and must name an existing directory. commonData and
                // programData are optional: a missing element leaves an empty string, but an
                // element naming a missing directory aborts the run.
                if (!Directory.Exists(applicationDataNode.InnerText))
                {
                    WriteDebugLine("XmlConfigWithoutArgs-AppplicationData not existing");
                    return;
                }
                string commonDataPath = string.Empty;
                XmlNode commonDataNode = standAloneNode.SelectSingleNode("commonData");
                if (commonDataNode == null)
                {
                    WriteDebugLine("XmlConfigWithoutArgs-CommonData missing");
                }
                else
                {
                    commonDataPath = commonDataNode.InnerText;
                    if (!Directory.Exists(commonDataPath))
                    {
                        WriteDebugLine("XmlConfigWithoutArgs-CommonData not existing");
                        return;
                    }
                }
                string programDataPath = string.Empty;
                XmlNode programDataNode = standAloneNode.SelectSingleNode("programData");
                if (programDataNode == null)
                {
                    WriteDebugLine("XmlConfigWithoutArgs-ProgramData missing");
                }
                else
                {
                    programDataPath = programDataNode.InnerText;
                    if (!Directory.Exists(programDataPath))
                    {
                        WriteDebugLine("XmlConfigWithoutArgs-ProgramData not existing");
                        return;
                    }
                }

                // Index 0 is only a placeholder, since XmlConfig reads from index 1. The same
                // Install.xml serves as template, which ChangeExtension leaves unchanged. The
                // array always has five entries, so the CommonFiles and ProgramFiles sections are
                // visited even when their paths are empty.
                string[] args = new string[] { "XML_CONFIG", xmlPath, applicationDataNode.InnerText, commonDataPath, programDataPath };
                XmlConfig(args);
            }
            catch (Exception ex)
            {
                WriteDebugLine("XmlConfigWithoutArgs-Exception: " + ex.ToString());
            }
        }

        static void XmlConfig(string[] args)
        {
            // args[1] names the template and args[2..4] are the target roots; with fewer than
            // three entries nothing happens.
            try
            {
                if (args.Length < 3) return;
                // Any extension is replaced by .xml, e.g. "C:\setup\Install.cfg" becomes
                // "C:\setup\Install.xml", so a caller may pass the path of a sibling file.
                string xmlPath = Path.ChangeExtension(args[1], ".xml");
                if (!File.Exists(xmlPath))
                {
                    WriteDebugLine("XmlConfig-File not existing: " + xmlPath);
                    return;
                }
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(xmlPath);

                XmlNode settingsNode = xmlDoc.SelectSingleNode("Settings");
                if (settingsNode == null)
                {
                    WriteDebugLine("XmlConfig-Wrong format");
                    return;
                }
                // Template source files default to the template's own directory unless
                // Settings/SourcePath overrides it. A trailing separator is ensured because
                // XmlConfigFile appends file names directly.
                string sourcePath = Path.GetDirectoryName(xmlPath);
                XmlNode sourcePathNode = settingsNode.SelectSingleNode("SourcePath");
                if (sourcePathNode != null)
                {
                    sourcePath = sourcePathNode.InnerText;
                }
                if (!sourcePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    sourcePath += Path.DirectorySeparatorChar;
                }
                // Each section maps to one target root: ApplicationData to args[2], CommonFiles to
                // args[3] and ProgramFiles to args[4]. Sections without a matching argument are
                // skipped.
                XmlNode applicationDataNode = settingsNode.SelectSingleNode("ApplicationData");
                if (applicationDataNode != null)
                {
                    XmlConfigArea(applicationDataNode, sourcePath, args[2]);
                }
                if (args.Length > 3)
                {
                    XmlNode commonDataNode = settingsNode.SelectSingleNode("CommonFiles");
                    if (commonDataNode != null)
                    {
                        XmlConfigArea(commonDataNode, sourcePath, args[3]);
                    }
                }
                if (args.Length > 4)
                {
                    XmlNode programDataNode = settingsNode.SelectSingleNode("ProgramFiles");
                    if (programDataNode != null)
                    {
                        XmlConfigArea(programDataNode, sourcePath, args[4]);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteDebugLine("XmlConfig-Exception: " + ex.ToString());
            }
        }

        static void XmlConfigArea(XmlNode parentNode, string sourcePath, string targetPath)
        {
            // Mirrors the template's Folder/File tree into targetPath, creating each directory
            // before its children are handled. Example: <Folder name="Config"><File name="User"
            // extension="ini"/></Folder> under "C:\Data" configures "C:\Data\Config\User.ini".
            try
            {
                if (!Directory.Exists(targetPath))
                {
                    Directory.CreateDirectory(targetPath);
                }
                foreach (XmlNode areaNode in parentNode.ChildNodes)
                {
                    if (areaNode.NodeType != XmlNodeType.Element) continue;
                    // An element with no attributes at all ends this level (return), so its later
                    // siblings are not processed; an element that lacks only the name is skipped
                    // with continue.
                    if (areaNode.Attributes == null || areaNode.Attributes.Count < 1)
                    {
                        WriteDebugLine("XmlConfigArea-no attribute: " + areaNode.Name);
                        return;
                    }
                    XmlAttribute nameAttr = areaNode.Attributes["name"];
                    if (nameAttr == null)
                    {
                        WriteDebugLine("XmlConfigArea-name not set: " + areaNode.Name);
                        continue;
                    }
                    // Elements named anything other than Folder or File are ignored.
                    switch (areaNode.Name)
                    {
                        case "Folder":
                            XmlConfigArea(areaNode, sourcePath, targetPath + Path.DirectorySeparatorChar + nameAttr.InnerText);
                            break;
                        case "File":
                            // The extension attribute defaults to "xml" when absent.
                            if (areaNode.Attributes != null && areaNode.Attributes["extension"] != null)
                            {
                                XmlConfigFile(areaNode, sourcePath, targetPath + Path.DirectorySeparatorChar + nameAttr.InnerText + "." + areaNode.Attributes["extension"].InnerText);
                            }
                            else
                            {
                                XmlConfigFile(areaNode, sourcePath, targetPath + Path.DirectorySeparatorChar + nameAttr.InnerText + ".xml");
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                WriteDebugLine("XmlConfig-Exception: " + ex.ToString());
            }
        }

        static void XmlConfigFile(XmlNode fileNode, string sourcePath, string fileName)
        {
            // A file of the same name in sourcePath overwrites the target first, so the edits
            // below always start from the shipped copy; if neither file exists, the document
            // starts empty and is created on save.
            try
            {
                if (File.Exists(sourcePath + Path.GetFileName(fileName)))
                {
                    File.Copy(sourcePath + Path.GetFileName(fileName), fileName, true);
                }
                XmlDocument doc = new XmlDocument();
                if (File.Exists(fileName))
                {
                    doc.Load(fileName);
                }
                foreach (XmlNode nodeNode in fileNode.ChildNodes)
                {
                    // Only comments are skipped; any other child without attributes stops
                    // processing of this file, and since the return skips the save, nothing is
                    // written.
                    if (nodeNode.NodeType == XmlNodeType.Comment) continue;
                    if (nodeNode.Attributes == null || nodeNode.Attributes.Count < 1)
                    {
                        WriteDebugLine("XmlConfigArea-no attribute: " + nodeNode.Name);
                        return;
                    }
                    XmlAttribute nameAttr = nodeNode.Attributes["name"];
                    if (nameAttr == null)
                    {
                        WriteDebugLine("XmlConfigArea-name not set: " + nodeNode.Name);
                        continue;
                    }

                    // attributeName is used only together with attributeValue: name "Settings",
                    // attributeName "id" and attributeValue "main" select "Settings[@id='main']".
                    // attributeName alone is ignored.
                    XmlAttribute checkAttr = nodeNode.Attributes["attributeName"];
                    XmlAttribute checkValAttr = null;
                    if (checkAttr != null)
                    {
                        checkValAttr = nodeNode.Attributes["attributeValue"];
                    }
                    XmlNode targetNode;
                    if (checkValAttr == null)
                    {
                        targetNode = doc.SelectSingleNode(nameAttr.InnerText);
                    }
                    else
                    {
                        targetNode = doc.SelectSingleNode(string.Format("{0}[@{1}='{2}']", nameAttr.InnerText, checkAttr.InnerText, checkValAttr.InnerText));
                    }
                    // A missing top-level node is created and appended directly to the document,
                    // becoming its root element when the document is empty.
                    if (targetNode == null)
                    {
                        targetNode = doc.CreateElement(nameAttr.InnerText);
                        targetNode = doc.AppendChild(targetNode);
                    }
                    if (targetNode == null)
                    {
                        WriteDebugLine("XmlConfigFile-TargetNode: " + nameAttr.InnerText);
                        continue;
                    }
                    XmlConfigNode(nodeNode, targetNode);
                }
                // The file is saved once after every listed node has been applied.
                doc.Save(fileName);
            }
            catch (Exception ex)
            {
                WriteDebugLine("XmlConfigFile-Exception: " + ex.ToString());
            }
        }

        static void XmlConfigNode(XmlNode sourceNode, XmlNode parentNode)
        {
            // Applies one template level to parentNode. "Node" children find or create an element
            // and recurse into it, and "Value" children set, add or remove a leaf. The operation
            // attribute selects find, clear, inactive, remove or add.
            try
            {
                foreach (XmlNode subNode in sourceNode.ChildNodes)
                {
                    if (subNode.NodeType == XmlNodeType.Comment) continue;
                    if (subNode.Attributes == null || subNode.Attributes.Count < 1)
                    {
                        WriteDebugLine("XmlConfigNode-no attribute: " + subNode.Name);
                        return;
                    }
                    XmlAttribute nameAttr = subNode.Attributes["name"];
                    if (nameAttr == null)
                    {
                        WriteDebugLine("XmlConfigNode-name not set: " + subNode.Name);
                        continue;
                    }

                    XmlAttribute checkAttr = subNode.Attributes["attributeName"];
                    XmlAttribute checkValAttr = null;
                    if (checkAttr != null)
                    {
                        checkValAttr = subNode.Attributes["attributeValue"];
                    }
                    XmlAttribute operationAttr = subNode.Attributes["operation"];
                    switch (subNode.Name)
                    {
                        case "Node":
                            {
                                XmlNode targetNode;
                                if (checkValAttr == null)
                                {
                                    targetNode = parentNode.SelectSingleNode(nameAttr.InnerText);
                                }
                                else
                                {
                                    targetNode = parentNode.SelectSingleNode(string.Format("{0}[@{1}='{2}']", nameAttr.InnerText, checkAttr.InnerText, checkValAttr.InnerText));
                                }
                                if (targetNode == null)
                                {
                                    // With operation "find", a missing node is not created and its
                                    // whole template subtree is skipped; only existing structure
                                    // is edited.
                                    if (operationAttr != null && operationAttr.InnerText == "find") continue;
                                    targetNode = parentNode.OwnerDocument.CreateNode(XmlNodeType.Element, nameAttr.InnerText, string.Empty);
                                    if (targetNode != null)
                                    {
                                        parentNode.AppendChild(targetNode);
                                    }
                                }
                                // "clear" drops all children and attributes of the target before
                                // the template's children are applied, so the result holds only
                                // what the template lists.
                                if (operationAttr != null && operationAttr.InnerText == "clear")
                                {
                                    targetNode.RemoveAll();
                                }
                                XmlConfigNode(subNode, targetNode);
                            }
                            break;
                        case "Value":
                            {
                                // "inactive" disables a Value entry without deleting it from the
                                // template.
                                if (operationAttr != null && operationAttr.InnerText == "inactive") continue;
                                bool remove = false;
                                if (operationAttr != null && operationAttr.InnerText == "remove")
                                {
                                    remove = true;
                                }
                                bool add = false;
                                if (operationAttr != null && operationAttr.InnerText == "add")
                                {
                                    add = true;
                                }

                                XmlNode targetNode = null;
                                if (checkValAttr == null)
                                {
                                    targetNode = parentNode.SelectSingleNode(nameAttr.InnerText);
                                }
                                else
                                {
                                    targetNode = parentNode.SelectSingleNode(string.Format("{0}[@{1}='{2}']", nameAttr.InnerText, checkAttr.InnerText, checkValAttr.InnerText));
                                }
                                // add always creates a new element; a missing node without remove
                                // is created too; an existing node is reused; remove on a missing
                                // node does nothing. Example: two add entries named "Path" produce
                                // two Path siblings.
                                if (add || (targetNode == null && !remove))
                                {
                                    targetNode = parentNode.OwnerDocument.CreateElement(nameAttr.InnerText);
                                    if (targetNode != null)
                                    {
                                        targetNode = parentNode.AppendChild(targetNode);
                                        // The type attribute is copied only onto newly created
                                        // elements; reused elements keep their existing
                                        // attributes.
                                        XmlAttribute typeAttr = subNode.Attributes["type"];
                                        if (typeAttr != null)
                                        {
                                            XmlAttribute newTypeAttr = targetNode.OwnerDocument.CreateAttribute("type");
                                            if (newTypeAttr != null)
                                            {
                                                newTypeAttr.InnerText = typeAttr.InnerText;
                                                targetNode.Attributes.Append(newTypeAttr);
                                            }
                                        }
                                    }
                                }
                                if (targetNode != null)
                                {
                                    if (remove)
                                    {
                                        // remove detaches the matched element from its parent;
                                        // otherwise its text is replaced with the template's text,
                                        // which also replaces any child elements.
                                        targetNode.ParentNode.RemoveChild(targetNode);
                                    }
                                    else
                                    {
                                        targetNode.InnerText = subNode.InnerText;
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                WriteDebugLine("XmlConfigFile-Exception: " + ex.ToString());
            }
        }

        static void XmlEdit(string[] args, bool forceAppend)
        {
            try
            {
                // The layout is file, node names, value. At least four entries are required, so at
                // least one node name is present; a missing file is left alone.
                if (args.Length < 4)
                {
                    return;
                }
                string filePath = args[1];
                List<string> nodeNames = new List<string>();
                int u;
                for (u = 2; u < args.Length - 1; u++)
                {
                    nodeNames.Add(args[u]);
                }
                string nodeVal = args[(args.Length - 1)];

                if (File.Exists(filePath))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(filePath);
                    // The walk starts at the document node, so the first name is matched against
                    // the root element.
                    XmlNode sourceNode = doc;
                    XmlNode targetNode = null;
                    for (int i = 0; i < nodeNames.Count; i++)
                    {
                        string name = nodeNames[i];
                        targetNode = sourceNode.SelectSingleNode(name);
                        if (targetNode == null)
                        {
                            targetNode = sourceNode.AppendChild(doc.CreateNode(XmlNodeType.Element, name, string.Empty));
                        }
                        else if ((forceAppend && i == (nodeNames.Count - 1)))
                        {
                            string oldNodeVal = targetNode.InnerText;
                            if (!nodeVal.Equals(oldNodeVal, StringComparison.InvariantCultureIgnoreCase))
                            {
                                // Only at the last level with forceAppend: if the existing node
                                // holds a different value (compared case-insensitively), a sibling
                                // is appended. Example: Path holding "C:\b" and value "C:\a" gives
                                // a second Path; a Path holding "c:\A" is reused.
                                targetNode = sourceNode.AppendChild(doc.CreateNode(XmlNodeType.Element, name, string.Empty));
                            }
                        }
                        // The next name is looked up under the node just found or created, so
                        // intermediate nodes are created empty along the way.
                        sourceNode = targetNode;
                    }
                    if (targetNode != null)
                    {
                        // Only the last node's text is set before saving.
                        targetNode.InnerText = nodeVal;
                        doc.Save(filePath);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        static void XmlDelete(string[] args)
        {
            try
            {
                // The layout matches XmlEdit: file, node names, value. The parent nodes must
                // already exist; the first missing one ends the command without changes.
                if (args.Length < 4)
                {
                    return;
                }
                string filePath = args[1];
                List<string> nodeNames = new List<string>();
                int u;
                for (u = 2; u < args.Length - 1; u++)
                {
                    nodeNames.Add(args[u]);
                }
                string nodeVal = args[(args.Length - 1)];

                if (File.Exists(filePath))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(filePath);
                    XmlNode sourceNode = doc;
                    XmlNode targetNode = null;
                    for (int i = 0; i < nodeNames.Count; i++)
                    {
                        string name = nodeNames[i];
                        // At the last level every node with that name is listed, and the first
                        // whose text equals the value is removed. The comparison is case-sensitive
                        // and uses the current culture.
                        if (i == (nodeNames.Count - 1))
                        {
                            XmlNodeList nodeList = sourceNode.SelectNodes(name);
                            if (nodeList == null)
                            {
                                WriteDebugLine("XmlDelete: Node list not found");
                                return;
                            }
                            foreach (XmlNode node in nodeList)
                            {
                                if (string.Compare(node.InnerText, nodeVal) == 0)
                                {
                                    // Only one match is removed, and the file is saved
                                    // immediately; later nodes with the same text stay.
                                    sourceNode.RemoveChild(node);
                                    doc.Save(filePath);
                                    return;
                                }
                            }
                            WriteDebugLine("XmlDelete: Node not found");
                            return;
                        }
                        targetNode = sourceNode.SelectSingleNode(name);
                        if (targetNode == null)
                        {
                            return;
                        }
                        sourceNode = targetNode;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        static void XmlMove(string[] args)
        {
            try
            {
                // Layout: directory, file pattern, node XPath, target XPath, and an optional
                // attribute name and value that filter the moved node.
                if (args.Length < 5)
                {
                    WriteDebugLine("XmlMoveNode-Too less arguments: " + args.Length);
                    return;
                }
                string dirPath = args[1];
                if (!Directory.Exists(dirPath))
                {
                    WriteDebugLine("XmlMoveNode-Directory not found: " + dirPath);
                    return;
                }
                string nodePath = args[3];
                // The predicate is added only when both the attribute name and value are present;
                // "Item" with "id" and "3" becomes "Item[@id='3']".
                if (args.Length > 6)
                {
                    nodePath += "[@" + args[5] + "='" + args[6] + "']";
                }
                DirectoryInfo dirInfo = new DirectoryInfo(dirPath);
                // Every file matching the pattern in the directory is loaded and changed on its
                // own.
                FileInfo[] fileInfos = dirInfo.GetFiles(args[2]);
                foreach (FileInfo fileInfo in fileInfos)
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(fileInfo.FullName);
                    XmlNode node = doc.SelectSingleNode(nodePath);
                    if (node != null)
                    {
                        XmlNode targetNode = doc.SelectSingleNode(args[4]);
                        if (targetNode != null)
                        {
                            // The first matching node is detached and appended as the last child
                            // of the first target match within the same document.
                            node.ParentNode.RemoveChild(node);
                            targetNode.AppendChild(node);
                        }
                        else
                        {
                            WriteDebugLine("XmlMoveNode-Target node not found: " + fileInfo.Name);
                        }
                        // The file is saved whenever the node was found, even when the target was
                        // missing and the content is unchanged.
                        doc.Save(fileInfo.FullName);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteDebugLine("XmlMove-Exception: " + ex.ToString());
            }
        }

        static void CopyFiles(string[] args)
        {
            try
            {
                // Layout: file pattern, source directory and optional target directory. The target
                // defaults to the executable's directory and must already exist, because it is not
                // created here.
                if (args.Length < 3)
                {
                    WriteDebugLine("CopyFile-Args: " + args.Length);
                    return;
                }
                string targetPath;
                if (args.Length > 3)
                {
                    targetPath = args[3];
                }
                else
                {
                    targetPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                }
                if (string.IsNullOrWhiteSpace(targetPath))
                {
                    WriteDebugLine("CopyFile-Target");
                    return;
                }
                if (!Directory.Exists(targetPath))
                {
                    WriteDebugLine("CopyFile-TargetPath: " + targetPath);
                    return;
                }
                if (!targetPath.EndsWith(Path.DirectorySeparatorChar.ToString())) targetPath += Path.DirectorySeparatorChar;
                string sourcePath = args[2];
                // Quotes are stripped only from the source path, so a quoted source argument still
                // resolves.
                sourcePath = sourcePath.Replace("\"", "");
                if (string.IsNullOrWhiteSpace(sourcePath) || !Directory.Exists(sourcePath))
                {
                    WriteDebugLine("CopyFile-SourcePath: " + sourcePath);
                    return;
                }
                string sourceFiles = args[1];
                DirectoryInfo dirInfo = new DirectoryInfo(sourcePath);
                FileInfo[] fileInfo = dirInfo.GetFiles(sourceFiles);
                foreach (FileInfo sourceFileInfo in fileInfo)
                {
                    // Overwrite is off: an existing target file throws, the catch below logs it,
                    // and the remaining files are not copied while those already copied stay.
                    File.Copy(sourceFileInfo.FullName, targetPath + sourceFileInfo.Name, false);
                    WriteDebugLine("CopyFile: " + sourceFileInfo.Name + ": " + sourcePath + " -> " + targetPath);
                }
            }
            catch (Exception ex)
            {
                WriteDebugLine("CopyFile-Exception: " + ex.ToString());
            }
        }

        static void MoveFiles(string[] args)
        {
            try
            {
                // Same argument layout and checks as CopyFiles.
                if (args.Length < 3)
                {
                    WriteDebugLine("MoveFile-Args: " + args.Length);
                    return;
                }
                string targetPath;
                if (args.Length > 3)
                {
                    targetPath = args[3];
                }
                else
                {
                    targetPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                }
                if (string.IsNullOrWhiteSpace(targetPath))
                {
                    WriteDebugLine("MoveFile-Target");
                    return;
                }
                if (!Directory.Exists(targetPath))
                {
                    WriteDebugLine("MoveFile-TargetPath: " + targetPath);
                    return;
                }
                if (!targetPath.EndsWith(Path.DirectorySeparatorChar.ToString())) targetPath += Path.DirectorySeparatorChar;
                string sourcePath = args[2];
                sourcePath = sourcePath.Replace("\"", "");
                if (string.IsNullOrWhiteSpace(sourcePath) || !Directory.Exists(sourcePath))
                {
                    WriteDebugLine("MoveFile-SourcePath: " + sourcePath);
                    return;
                }
                string sourceFiles = args[1];
                DirectoryInfo dirInfo = new DirectoryInfo(sourcePath);
                FileInfo[] fileInfo = dirInfo.GetFiles(sourceFiles);
                foreach (FileInfo sourceFileInfo in fileInfo)
                {
                    // File.Move also throws on an existing target, which ends the loop with the
                    // files moved so far.
                    File.Move(sourceFileInfo.FullName, targetPath + sourceFileInfo.Name);
                    WriteDebugLine("MoveFile: " + sourceFileInfo.Name + ": " + sourcePath + " -> " + targetPath);
                }
                // After the moves, the source directory is removed when the "*." listing finds no
                // files and it has no subdirectories; the non-recursive Delete throws and is
                // logged if anything remains.
                fileInfo = dirInfo.GetFiles("*.");
                if (fileInfo.Length < 1 && dirInfo.GetDirectories("*.*").Length < 1)
                    Directory.Delete(sourcePath);
            }
            catch (Exception ex)
            {
                WriteDebugLine("MoveFile-Exception: " + ex.ToString());
            }
        }

        static void OverwriteFiles(string[] args)
        {
            try
            {
                // Same argument layout and checks as CopyFiles, but existing target files are
                // replaced.
                if (args.Length < 3)
                {
                    WriteDebugLine("OverwriteFiles-Args: " + args.Length);
                    return;
                }
                string targetPath;
                if (args.Length > 3)
                {
                    targetPath = args[3];
                }
                else
                {
                    targetPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                }
                if (string.IsNullOrWhiteSpace(targetPath))
                {
                    WriteDebugLine("OverwriteFiles-Target");
                    return;
                }
                if (!Directory.Exists(targetPath))
                {
                    WriteDebugLine("OverwriteFiles-TargetPath: " + targetPath);
                    return;
                }
                if (!targetPath.EndsWith(Path.DirectorySeparatorChar.ToString())) targetPath += Path.DirectorySeparatorChar;
                string sourcePath = args[2];
                sourcePath = sourcePath.Replace("\"", "");
                if (string.IsNullOrWhiteSpace(sourcePath) || !Directory.Exists(sourcePath))
                {
                    WriteDebugLine("OverwriteFiles-SourcePath: " + sourcePath);
                    return;
                }
                string sourceFiles = args[1];
                DirectoryInfo dirInfo = new DirectoryInfo(sourcePath);
                FileInfo[] fileInfo = dirInfo.GetFiles(sourceFiles);
                foreach (FileInfo sourceFileInfo in fileInfo)
                {
                    // Copy with overwrite, then delete, file by file: an error partway leaves the
                    // earlier files already moved and the rest untouched.
                    File.Copy(sourceFileInfo.FullName, targetPath + sourceFileInfo.Name, true);
                    File.Delete(sourceFileInfo.FullName);
                    WriteDebugLine("OverwriteFile: " + sourceFileInfo.Name + ": " + sourcePath + " -> " + targetPath);
                }
            }
            catch (Exception ex)
            {
                WriteDebugLine("OverwriteFile-Exception: " + ex.ToString());
            }
        }

        static void DeleteFiles(string[] args)
        {
            try
            {
                // Layout: file pattern and optional directory, which defaults to the executable's
                // directory; no recursion into subdirectories.
                if (args.Length < 2)
                {
                    WriteDebugLine("DeleteFile-Args: " + args.Length);
                    return;
                }
                string sourcePath;
                if (args.Length > 2)
                {
                    sourcePath = args[2];
                }
                else
                {
                    sourcePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                }
                if (string.IsNullOrWhiteSpace(sourcePath))
                {
                    WriteDebugLine("DeleteFile-Source");
                    return;
                }
                if (!Directory.Exists(sourcePath))
                {
                    WriteDebugLine("DeleteFile-SourcePath: " + sourcePath);
                    return;
                }
                string sourceFiles = args[1];
                DirectoryInfo dirInfo = new DirectoryInfo(sourcePath);
                FileInfo[] fileInfo = dirInfo.GetFiles(sourceFiles);
                foreach (FileInfo sourceFileInfo in fileInfo)
                {
                    File.Delete(sourceFileInfo.FullName);
                    WriteDebugLine("DeleteFile: " + sourceFileInfo.FullName);
                }
            }
            catch (Exception ex)
            {
                WriteDebugLine("DeleteFile-Exception: " + ex.ToString());
            }
        }

        static void CopyUserData(string[] args)
        {
            try
            {
                // Layout: HKLM key path, value name and optional HKLM versions key path. The
                // source is always the UserData folder beside the executable, and without it
                // nothing is copied.
                if (args.Length < 3)
                {
                    WriteDebugLine("CopyUserData-Args: " + args.Length);
                    return;
                }
                string sourcePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                if (!sourcePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    sourcePath += Path.DirectorySeparatorChar;
                }
                sourcePath += "UserData";
                if (!Directory.Exists(sourcePath))
                {
                    WriteDebugLine("CopyUserData-SourcePath: " + sourcePath);
                    return;
                }
                List<string> targetList = new List<string>();
                // First choice: the named HKLM value is used directly as the target when it names
                // an existing directory.
                RegistryKey regKey = Registry.LocalMachine.OpenSubKey(args[1], false);
                if(regKey != null)
                {
                    object regVal = regKey.GetValue(args[2]);
                    if(regVal != null)
                    {
                        try
                        {
                            string targetPath = regVal.ToString();
                            if (Directory.Exists(targetPath))
                                targetList.Add(targetPath);
                        }
                        catch(Exception ex)
                        {
                            WriteDebugLine("CopyUserData-Value null: " + ex.ToString());
                        }
                    }
                    else
                    {
                        WriteDebugLine("CopyUserData-Value null: " + args[2]);
                    }
                }
                else
                {
                    WriteDebugLine("CopyUserData-Key null: " + args[1]);
                }
                // Fallback, used only when the first lookup gave no target and a versions key is
                // given: each value of that key names a directory to follow.
                if (targetList.Count < 1 && args.Length > 3)
                {
                    try
                    {
                        RegistryKey versionKey = Registry.LocalMachine.OpenSubKey(args[3], false);
                        if (versionKey != null) // Versions
                        {
                            string[] valueNames = versionKey.GetValueNames();
                            foreach (string valueName in valueNames)
                            {
                                object regVal = versionKey.GetValue(valueName);
                                if (regVal == null)
                                {
                                    WriteDebugLine("CopyUserData-SubKey null: " + valueName);
                                    continue;
                                }
                                string path = regVal.ToString();
                                if (Directory.Exists(path))
                                {
                                    string filePath = path;
                                    if (!filePath.EndsWith(Path.DirectorySeparatorChar.ToString())) filePath += Path.DirectorySeparatorChar;
                                    // The chain runs from that directory's Workspace.bin, parsed
                                    // as XML, through Workspace/XmlPath to a directory holding
                                    // Settings.xml, whose Settings/UserDataDirectories/Root gives
                                    // the target. Any missing link skips that value.
                                    filePath += "Workspace.bin";
                                    if (File.Exists(filePath))
                                    {
                                        XmlDocument xmlDoc = new XmlDocument();
                                        xmlDoc.Load(filePath);
                                        XmlNode pathNode = xmlDoc.SelectSingleNode("Workspace/XmlPath");
                                        if (pathNode != null)
                                        {
                                            path = pathNode.InnerText;
                                            if (Directory.Exists(path))
                                            {
                                                filePath = path;
                                                if (!filePath.EndsWith(Path.DirectorySeparatorChar.ToString())) filePath += Path.DirectorySeparatorChar;
                                                filePath += "Settings.xml";
                                                if (File.Exists(filePath))
                                                {
                                                    xmlDoc = new XmlDocument();
                                                    xmlDoc.Load(filePath);
                                                    pathNode = xmlDoc.SelectSingleNode("Settings/UserDataDirectories/Root");
                                                    if (pathNode != null)
                                                    {
                                                        path = pathNode.InnerText;
                                                        if (Directory.Exists(path))
                                                        {
                                                            if (!path.EndsWith(Path.DirectorySeparatorChar.ToString())) path += Path.DirectorySeparatorChar;
                                                            targetList.Add(path);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            WriteDebugLine("CopyUserData-VersionsKey null: " + args[3]);
                        }
                    }
                    catch(Exception ex)
                    {
                        WriteDebugLine("CopyUserData-Versions: " + ex.ToString());
                    }
                }
                // When neither route found a directory, nothing is copied.
                if (targetList.Count < 1)
                {
                    WriteDebugLine("CopyUserData-TargetPath: None found");
                    return;
                }
                foreach (string targetPath in targetList)
                {
                    string path = targetPath;
                    if (!path.EndsWith(Path.DirectorySeparatorChar.ToString())) path += Path.DirectorySeparatorChar;
                    DirectoryInfo dirInfo = new DirectoryInfo(sourcePath);
                    // Each target receives the full UserData tree with overwrite.
                    CopyDirectory(dirInfo, "*.*", path);
                }
            }
            catch (Exception ex)
            {
                WriteDebugLine("CopyUserData-Exception: " + ex.ToString());
            }
        }

        static void CopyDirectory(DirectoryInfo dirInfo, string fileFilter, string targetPath)
        {
            // Recursive copy that creates targetPath if needed and copies matching files with
            // overwrite into it. It has no catch, so an error ends the caller's loop through
            // CopyUserData's handler.
            if (!Directory.Exists(targetPath))
            {
                Directory.CreateDirectory(targetPath);
            }
            FileInfo[] fileInfo = dirInfo.GetFiles(fileFilter);
            if (!targetPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                targetPath += Path.DirectorySeparatorChar;
            }
            foreach (FileInfo sourceFileInfo in fileInfo)
            {
                File.Copy(sourceFileInfo.FullName, targetPath + sourceFileInfo.Name, true);
                WriteDebugLine("CopyFile: " + sourceFileInfo.Name + ": " + dirInfo.Name + " -> " + targetPath);
            }
            DirectoryInfo[] subDirInfos = dirInfo.GetDirectories("*.*");
            foreach (DirectoryInfo subDirInfo in subDirInfos)
            {
                // Subdirectories are walked with "*.*" whatever the file filter, and each one is
                // copied to a same-named directory under the target.
                CopyDirectory(subDirInfo, fileFilter, targetPath + subDirInfo.Name);
            }
        }

        static void RegisterLanguageCode(string[] args)
        {
            try
            {
                // Layout: culture name and HKCU key path; fewer than three entries is logged and
                // ignored.
                if (args.Length < 3)
                {
                    WriteDebugLine("RegisterLanguageCode-Args: " + args.Length);
                    return;
                }
                uint languageCode;
                // Culture names are matched exactly and case-sensitively; any other name, "en-us"
                // included, gets the same value as "en-US".
                switch(args[1])
                {
                    case "en-US":
                        languageCode = 0x8b;
                        break;
                    case "de-DE":
                        languageCode = 0x8c;
                        break;
                    case "fr-FR":
                        languageCode = 0x8d;
                        break;
                    default:
                        languageCode = 0x8b;
                        break;
                }
                // The HKCU key must already exist; it is opened writable and never created, and a
                // missing key is only logged.
                RegistryKey regKey = Registry.CurrentUser.OpenSubKey(args[2], true);
                if (regKey != null)
                {
                    // Stored as a DWORD named "language", replacing any earlier value.
                    regKey.SetValue("language", languageCode, RegistryValueKind.DWord);
                    regKey.Close();
                }
                else
                {
                    WriteDebugLine("RegisterLanguageCode-Key null: ");
                }
            }
            catch(Exception ex)
            {
                WriteDebugLine("RegisterLanguageCode-Exception: " + ex.ToString());
            }
        }

        static void WriteDebugLine(string line)
        {
            // Returns at once when logging is off, so calls cost nothing without the registry
            // setting.
            if (debugWriter == null) return;
            try
            {
                // Each line is prefixed with the local time in the current culture's format and
                // the tool name; write errors are swallowed so logging can never stop a command.
                debugWriter.WriteLine(DateTime.Now.ToString() + ": UninstallHelper: " + line);
            }
            catch
            {
            }
        }
    }
}
