/*
 * Turns a configuration file, or a line source supplied by the caller, into a CfgNode tree and
 * offers lookups on it. ReadAll must run first. It parses the whole input under an unnamed root
 * and keeps the first top-level section as the container. GetVersions, Find, List and Count all
 * work on that container and throw ArgumentNullException while it is null. Paths are dot-separated
 * section names, and List and Count walk the tree recursively.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace EldeLio
{
    public class DatalogConfigurationReader : IDisposable
    {
        private readonly StreamReader _reader;
        private readonly Func<string> _extractLine;
        private CfgNode _cfgContainer;
        /// <summary>
        /// Kept across ReadAll calls, so a second call continues the count.
        /// </summary>
        private int _lineNumber;

        public DatalogConfigurationReader(StreamReader reader, Func<string> readLineFunction)
        {
            _lineNumber = 0;
            _reader = reader;
            // Without a supplied delegate, lines come from the StreamReader.
            _extractLine = readLineFunction ?? ReadFromFile;
        }

        public void Dispose()
        {
            _reader?.Dispose();
        }

        public static DatalogConfigurationReader Create(Func<string> readLineFunction)
        {
            return new DatalogConfigurationReader(null, readLineFunction);
        }

        public static DatalogConfigurationReader Create(string name)
        {
            if (name == null)
                throw new ArgumentNullException("name");
            if (!File.Exists(name))
                throw new FileNotFoundException("name");
            // Opens the file as ISO-8859-1, so each byte maps to one character. The reader is
            // owned here and closed by Dispose.
            return new DatalogConfigurationReader(new StreamReader(name, Encoding.GetEncoding("ISO-8859-1")), null);
        }

        public CfgNode ReadAll()
        {
            var rootNode = CfgNode.Create(_extractLine);
            rootNode.ReadSection(ref _lineNumber);
            // Keeps only the first top-level section; later top-level sections are parsed but
            // cannot be reached through this reader. Input with no section leaves the container
            // null.
            _cfgContainer = rootNode.CfgNodeChildList.Count > 0 ? (CfgNode) rootNode.CfgNodeChildList[0] : null;
            return _cfgContainer;
        }

        public bool GetVersions(out string minVersion, out string maxVersion)
        {
            if (_cfgContainer == null)
                throw new ArgumentNullException();

            IList<string> minMaxVersions;
            // compatible_versions must occur exactly once. A value such as datalog+1.2.3-4.5.6, in
            // any letter case, gives 1.2.3 and 4.5.6.
            if (Find(null).ParameterList.TryGetValue("compatible_versions", out minMaxVersions) &&
                minMaxVersions.Count == 1)
            {
                var match = Regex.Match(minMaxVersions[0], @"datalog\+(\d+\.\d+\.\d+)-(\d+\.\d+\.\d+)",
                    RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    minVersion = match.Groups[1].Value;
                    maxVersion = match.Groups[2].Value;
                    return true;
                }
            }
            minVersion = string.Empty;
            maxVersion = string.Empty;

            return false;
        }

        public CfgNode Find(string path = null)
        {
            if (_cfgContainer == null)
                throw new ArgumentNullException();

            if (path == null || path == "datalog_cfg")
                return _cfgContainer;

            var parentNode = _cfgContainer;

            var pathList = path.Split('.');

            // Starts at index 1 because the first segment stands for the container and is not
            // checked. Both a.b.c and datalog_cfg.b.c look for child b and then its child c,
            // taking the first child with each name.
            for (var i = 1; i < pathList.Length; i++)
            {
                var childNode = parentNode.CfgNodeChildList.Cast<object>().Where(t => ((CfgNode)t).Name == pathList[i])
                    .Cast<CfgNode>().FirstOrDefault();
                if (childNode == null)
                    return null;
                parentNode = childNode;
            }

            return parentNode;
        }

        public IList<string> List(string path = null)
        {
            if (_cfgContainer == null)
                throw new ArgumentNullException();

            var list = new List<string>();

            GetElementList(_cfgContainer, path, ref list);

            return list;
        }

        /// <summary>
        /// Counts every descendant of the node at path, but not the node itself. An unknown path
        /// gives 0.
        /// </summary>
        public int Count(string path = null)
        {
            if (_cfgContainer == null)
                throw new ArgumentNullException();

            var count = 0;

            var node = Find(path);
            if (node != null)
                GetElementCount(node, ref count);

            return count;
        }

        private string ReadFromFile()
        {
            return _reader.ReadLine();
        }

        private static void GetElementCount(ICfgNode cfgNode, ref int count)
        {
            foreach (var node in cfgNode.CfgNodeChildList)
            {
                count += 1;
                GetElementCount((ICfgNode) node, ref count);
            }
        }

        /// <summary>
        /// Adds each node's dotted path before visiting its children, depth first: a container
        /// named datalog_cfg with a child a yields datalog_cfg, then datalog_cfg.a. A non-empty
        /// path is put in front of the container's own name.
        /// </summary>
        private static void GetElementList(ICfgNode cfgNode, string path, ref List<string> list)
        {
            var curPath = string.IsNullOrEmpty(path) ? cfgNode.Name : path + "." + cfgNode.Name;
            list.Add(curPath);

            foreach (var node in cfgNode.CfgNodeChildList)
            {
                GetElementList((ICfgNode) node, curPath, ref list);
            }
        }
    }
}
