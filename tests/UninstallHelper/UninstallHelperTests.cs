/*
 * Runs an uninstall helper executable under mono as a child process and checks what it leaves in
 * files, XML and the registry. SetUp gives each test its own temporary folder, and TearDown
 * deletes it. MONO_REGISTRY_PATH and HOME point Mono's file-backed local-machine and current-user
 * registries into that folder, so keys are plain folders with a values.xml. Tests prepare state
 * with WriteFile, WriteRegistryKey, HklmDir and HkcuDir, call Run with a switch and its arguments,
 * then inspect the results. Run checks only that the process exits within a minute, never its exit
 * code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using NUnit.Framework;

namespace EldeLio.Tests.UninstallHelper
{
    /// <summary>
    /// Runs UninstallHelper.exe under Mono as a child process, as an installer would, and checks
    /// its effects on files, XML and Mono's file-backed registry (the exit code is always 0).
    /// </summary>
    public class UninstallHelperTests
    {
        /// <summary>
        /// Per-test root folder; every file, registry folder and home folder a test touches lives
        /// under it.
        /// </summary>
        private string tmp;
        /// <summary>
        /// Path of the executable Run starts; SetUp resets it, so a test may point it at a copy for
        /// that test alone.
        /// </summary>
        private string exe;
        /// <summary>
        /// Variables added to each child's environment; a test may add entries before calling Run.
        /// </summary>
        private Dictionary<string, string> env;

        [SetUp]
        public void SetUp()
        {
            // The "N" format gives 32 hex digits without dashes, so every test gets a folder of
            // its own.
            tmp = Path.Combine(Path.GetTempPath(), "UninstallHelperTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(tmp);
            exe = Path.Combine(TestContext.CurrentContext.TestDirectory, "UninstallHelper.exe");
            env = new Dictionary<string, string>
            {
                ["MONO_REGISTRY_PATH"] = Path.Combine(tmp, "registry"),
                ["HOME"] = Path.Combine(tmp, "home"),
            };
        }

        [TearDown]
        public void TearDown()
        {
            // Recursive delete, which also removes the registry and home trees the child wrote
            // into.
            Directory.Delete(tmp, true);
        }

        [Test]
        public void XmlEditSetsExistingNodeAndCreatesMissingPath()
        {
            string file = WriteFile("config.xml", "<Config><A>1</A></Config>");

            // The first call sets the existing Config/A. In the second, every argument after the
            // file except the last is a path step and the last is the value, so B and C are
            // created with x.
            Run("/XMLEDIT", file, "Config", "A", "2");
            Run("/XMLEDIT", file, "Config", "B", "C", "x");

            var config = XElement.Load(file);
            Assert.That(config.Element("A").Value, Is.EqualTo("2"));
            Assert.That(config.Element("B").Element("C").Value, Is.EqualTo("x"));
        }

        [Test]
        public void XmlAddAppendsNewValueAndXmlDeleteRemovesMatchingNode()
        {
            string file = WriteFile("config.xml", "<Config><Item>one</Item></Config>");

            // The assertion expects only ONE and three at the end, so the original "one" does not
            // remain next to ONE, and XMLDELETE removes the node whose value is two.
            Run("/XMLADD", file, "Config", "Item", "ONE");
            Run("/XMLADD", file, "Config", "Item", "two");
            Run("/XMLADD", file, "Config", "Item", "three");
            Run("/XMLDELETE", file, "Config", "Item", "two");

            var items = XElement.Load(file).Elements("Item").Select(e => e.Value);
            Assert.That(items, Is.EqualTo(new[] { "ONE", "three" }));
        }

        [Test]
        public void XmlConfigMergesSettingsIntoApplicationDataFile()
        {
            // The Folder and File name attributes match the folder and file (plus .xml) under the
            // directory passed to the switch. A Value with no operation sets the element, remove
            // deletes it, and add inside a nested Node appends a sibling. The XML comment inside
            // File must not disturb the merge.
            string cfg = WriteFile("cfg.xml",
                "<Settings><ApplicationData><Folder name='IPEmotion'><File name='Preferences'><!-- merged on update -->" +
                "<Node name='Preferences'>" +
                "<Value name='Language'>de-DE</Value>" +
                "<Value name='Old' operation='remove' />" +
                "<Node name='Recent'><Value name='File' operation='add'>b.xml</Value></Node>" +
                "</Node></File></Folder></ApplicationData></Settings>");
            string prefs = WriteFile(Path.Combine("appdata", "IPEmotion", "Preferences.xml"),
                "<Preferences><Language>en-US</Language><Old>x</Old><Recent><File>a.xml</File></Recent></Preferences>");

            Run("/XML_CONFIG", cfg, Path.Combine(tmp, "appdata"));

            var preferences = XElement.Load(prefs);
            Assert.That(preferences.Element("Language").Value, Is.EqualTo("de-DE"));
            Assert.That(preferences.Element("Old"), Is.Null);
            Assert.That(preferences.Element("Recent").Elements("File").Select(e => e.Value), Is.EqualTo(new[] { "a.xml", "b.xml" }));
        }

        [Test]
        public void XmlMoveMovesTheNodeOnlyWhereTheTargetExists()
        {
            string file = WriteFile(Path.Combine("config", "a.xml"), "<Config><Old><Item>1</Item></Old><New /></Config>");

            // The first move has an existing target, /Config/New. The second names
            // /Config/Missing, so Item must stay where the first move put it.
            Run("/XML_MOVE", Path.Combine(tmp, "config"), "*.xml", "/Config/Old/Item", "/Config/New");
            Run("/XML_MOVE", Path.Combine(tmp, "config"), "*.xml", "/Config/New/Item", "/Config/Missing");

            Assert.That(XElement.Load(file).Element("New").Element("Item").Value, Is.EqualTo("1"));
        }

        [Test]
        public void CopyFilesKeepsSourceAndOverwriteFilesReplacesTargetAndRemovesSource()
        {
            string src = WriteFile(Path.Combine("src", "a.txt"), "first");
            WriteFile(Path.Combine("src", "b.log"), "log");
            string srcDir = Path.GetDirectoryName(src);
            string dstDir = Directory.CreateDirectory(Path.Combine(tmp, "dst")).FullName;

            // Only files matching *.txt are copied; the source stays and b.log is not copied.
            Run("/COPYFILES", "*.txt", srcDir, dstDir);

            Assert.That(File.ReadAllText(Path.Combine(dstDir, "a.txt")), Is.EqualTo("first"));
            Assert.That(File.Exists(src), Is.True);
            Assert.That(File.Exists(Path.Combine(dstDir, "b.log")), Is.False);

            File.WriteAllText(src, "second");
            // After the source changes, OVERWRITEFILES replaces the copied file with the new text
            // and deletes the source file.
            Run("/OVERWRITEFILES", "*.txt", srcDir, dstDir);

            Assert.That(File.ReadAllText(Path.Combine(dstDir, "a.txt")), Is.EqualTo("second"));
            Assert.That(File.Exists(src), Is.False);
        }

        [Test]
        public void MoveFilesRemovesEmptiedSourceAndDeleteFilesDeletesMatches()
        {
            string srcDir = Path.GetDirectoryName(WriteFile(Path.Combine("src", "a.txt"), "a"));
            WriteFile(Path.Combine("src", "b.txt"), "b");
            string dstDir = Directory.CreateDirectory(Path.Combine(tmp, "dst")).FullName;

            // Both .txt files move, and the source folder, now empty, is removed as well.
            Run("/MOVEFILES", "*.txt", srcDir, dstDir);

            Assert.That(Directory.Exists(srcDir), Is.False);
            Assert.That(File.ReadAllText(Path.Combine(dstDir, "b.txt")), Is.EqualTo("b"));

            // The a.* pattern matches a.txt only, so b.txt must be the sole file left.
            Run("/DELETEFILES", "a.*", dstDir);

            Assert.That(Directory.GetFiles(dstDir).Select(Path.GetFileName), Is.EqualTo(new[] { "b.txt" }));
        }

        [Test]
        public void HkeyLmClearRemovesVersionWhoseDirectoryIsMissing()
        {
            string installed = Directory.CreateDirectory(Path.Combine(tmp, "v2")).FullName;
            string product = HklmDir(@"SOFTWARE\CALVETIX\Installs\IPEmotion");
            string removed = HklmDir(@"SOFTWARE\CALVETIX\Installs\OldProduct");
            // The product key holds two version values: one points to a folder that does not
            // exist, the other to one that does.
            WriteRegistryKey(product, ("1.2.3.4", Path.Combine(tmp, "missing")), ("2.0.0.0", installed));
            WriteRegistryKey(removed, ("1.0.0.0", Path.Combine(tmp, "gone")));

            // Afterwards the value with the missing folder is removed and the other is kept. The
            // key whose only value points to a missing folder is removed entirely.
            Run("/HKEYLKMCLR", @"SOFTWARE\CALVETIX\Installs");

            Assert.That(RegistryValue(product, "1.2.3.4"), Is.Null);
            Assert.That(RegistryValue(product, "2.0.0.0").Value, Is.EqualTo(installed));
            Assert.That(Directory.Exists(removed), Is.False);
        }

        [Test]
        public void CopyUserDataCopiesUserDataBesideExeToRegisteredDirectory()
        {
            string app = Directory.CreateDirectory(Path.Combine(tmp, "app")).FullName;
            // The executable and its companion files are copied into app, so the helper can be run
            // from there with a UserData folder beside it.
            foreach (string name in new[] { "UninstallHelper.exe", "UninstallHelper.exe.config", "libshell32.so" })
            {
                File.Copy(Path.Combine(TestContext.CurrentContext.TestDirectory, name), Path.Combine(app, name));
            }
            exe = Path.Combine(app, "UninstallHelper.exe");
            WriteFile(Path.Combine("app", "UserData", "user.txt"), "user");
            WriteFile(Path.Combine("app", "UserData", "Templates", "t.xml"), "<t/>");
            string target = Directory.CreateDirectory(Path.Combine(tmp, "target")).FullName;
            // The local-machine value Path names where the user data must go; the switch gets the
            // key and value name.
            WriteRegistryKey(HklmDir(@"SOFTWARE\CALVETIX\UserData"), ("Path", target));

            Run("/COPYUSERDATA", @"SOFTWARE\CALVETIX\UserData", "Path");

            Assert.That(File.ReadAllText(Path.Combine(target, "user.txt")), Is.EqualTo("user"));
            // Nested folders such as Templates are copied with their structure.
            Assert.That(File.ReadAllText(Path.Combine(target, "Templates", "t.xml")), Is.EqualTo("<t/>"));
        }

        [Test]
        public void LanguageCodeWritesDwordIntoExistingUserKey()
        {
            string key = HkcuDir(@"Software\CALVETIX\IPEmotion");
            // The current-user key folder is created with no values.xml, so the key exists but
            // holds no values before the run.
            Directory.CreateDirectory(key);

            Run("/LANGUAGE_CODE", "de-DE", @"Software\CALVETIX\IPEmotion");

            var language = RegistryValue(key, "language");
            // A type of int in Mono's values.xml is how the DWORD is stored, with its value as
            // decimal text.
            Assert.That((string)language.Attribute("type"), Is.EqualTo("int"));
            Assert.That(language.Value, Is.EqualTo("140")); // 0x8c
        }

        [Test]
        public void LnkdRenamesDesktopLinkInUserAndCommonDesktop()
        {
            string[] desktops = { "desktop", "common-desktop" };
            foreach (string desktop in desktops)
            {
                WriteFile(Path.Combine(desktop, "App.lnk"), "link");
            }
            // Both desktop folders are passed to the child through these variables, so each points
            // into tmp.
            env["CSIDL_DESKTOPDIRECTORY"] = Path.Combine(tmp, desktops[0]);
            env["CSIDL_COMMON_DESKTOPDIRECTORY"] = Path.Combine(tmp, desktops[1]);

            Run("/LNKD", "App", "NewApp");

            foreach (string desktop in desktops)
            {
                // Each desktop must hold exactly NewApp.lnk afterwards; the desktop name is the
                // assertion message, so a failure shows which folder it was.
                Assert.That(Directory.GetFiles(Path.Combine(tmp, desktop)).Select(Path.GetFileName), Is.EqualTo(new[] { "NewApp.lnk" }), desktop);
            }
        }

        [Test]
        public void LnksRenamesStartMenuFolderAndItsLinkInUserAndCommonPrograms()
        {
            string[] menus = { "programs", "common-programs" };
            foreach (string menu in menus)
            {
                // Each programs folder gets an App folder with App.lnk inside and an App.lnk
                // beside it.
                WriteFile(Path.Combine(menu, "App", "App.lnk"), "link");
                WriteFile(Path.Combine(menu, "App.lnk"), "folder link");
            }
            env["CSIDL_PROGRAMS"] = Path.Combine(tmp, menus[0]);
            env["CSIDL_COMMON_PROGRAMS"] = Path.Combine(tmp, menus[1]);

            Run("/LNKS", "App", "NewApp");

            foreach (string menu in menus)
            {
                string dir = Path.Combine(tmp, menu);
                Assert.That(Directory.Exists(Path.Combine(dir, "App")), Is.False, menu);
                Assert.That(File.Exists(Path.Combine(dir, "NewApp", "App.lnk")), Is.True, menu);
                // The folder is renamed to NewApp, the link inside keeps the name App.lnk, and the
                // link beside it becomes NewApp.lnk.
                Assert.That(Directory.GetFiles(dir).Select(Path.GetFileName), Is.EqualTo(new[] { "NewApp.lnk" }), menu);
            }
        }

        [Test]
        public void NgenrStartsNgenQueueContinue()
        {
            // Fails early with a setup hint when no ngen executable exists at this fixed absolute
            // path.
            Assert.That(File.Exists("/Microsoft.NET/Framework/v4.0.30319/ngen.exe"), Is.True,
                "the ngen stand-in is missing: ln -sfn <repo>/stubs/ngen /Microsoft.NET");
            string log = Path.Combine(tmp, "ngen.log");
            // The test expects the started ngen to write its log to the file this variable names.
            env["NGEN_STUB_LOG"] = log;

            Run("/NGENR");

            // The program starts ngen without waiting for it.
            for (int i = 0; i < 50 && !File.Exists(log); i++)
            {
                // Polls up to 50 times at 100 ms, about five seconds, for the log to appear.
                Thread.Sleep(100);
            }
            Assert.That(File.Exists(log), Is.True, "ngen was not started");
            Assert.That(File.ReadAllText(log), Does.Contain("ngen queue continue"));
        }

        private void Run(params string[] args)
        {
            // Builds mono "<exe>" "<arg1>" "<arg2>" ..., wrapping each argument in double quotes
            // so paths with spaces stay one argument.
            var startInfo = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                // Must be false for EnvironmentVariables to take effect on the started process.
                UseShellExecute = false,
            };
            foreach (var variable in env)
            {
                // Adds to or overrides the environment the child inherits.
                startInfo.EnvironmentVariables[variable.Key] = variable.Value;
            }
            using (var process = Process.Start(startInfo))
            {
                // Waits up to 60000 ms. Only a hang fails here; the exit code is not looked at.
                Assert.That(process.WaitForExit(60000), Is.True, "UninstallHelper did not exit");
            }
        }

        private string WriteFile(string relativePath, string content)
        {
            string path = Path.Combine(tmp, relativePath);
            // Creates any missing parent folders, so callers can pass nested relative paths.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        // Mono's file registry: one folder per key (lower-cased path), its values in values.xml.
        private string HklmDir(string key) =>
            Path.Combine(tmp, "registry", "LocalMachine", key.ToLowerInvariant().Replace('\\', '/'));

        /// <summary>
        /// Current-user keys live under HOME: for example, Software\A\B becomes
        /// home/.mono/registry/CurrentUser/software/a/b.
        /// </summary>
        private string HkcuDir(string key) =>
            Path.Combine(tmp, "home", ".mono", "registry", "CurrentUser", key.ToLowerInvariant().Replace('\\', '/'));

        /// <summary>
        /// Creates the key folder and writes a new values.xml with every value typed as string,
        /// replacing any values file already there.
        /// </summary>
        private static void WriteRegistryKey(string keyDir, params (string Name, string Value)[] values)
        {
            Directory.CreateDirectory(keyDir);
            new XElement("values", values.Select(v =>
                new XElement("value", new XAttribute("name", v.Name), new XAttribute("type", "string"), v.Value)))
                .Save(Path.Combine(keyDir, "values.xml"));
        }

        /// <summary>
        /// Returns null when the key has no values.xml or no value with that name. Otherwise it
        /// returns the element, so callers can read both Value and the type attribute.
        /// </summary>
        private static XElement RegistryValue(string keyDir, string name)
        {
            string file = Path.Combine(keyDir, "values.xml");
            if (!File.Exists(file)) return null;
            return XElement.Load(file).Elements("value").FirstOrDefault(v => (string)v.Attribute("name") == name);
        }
    }
}
