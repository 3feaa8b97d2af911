// Host stand-in: reads and writes the host's project file (plain XML) and converts typed parameter values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using CALVETIX.Shared.Types;

namespace CALVETIX.IPEmotion.Host
{
    /// <summary>
    /// The project file: &lt;project version="18.2.0"&gt;&lt;node typeName="DatalogConfiguration" name="Configuration" active="true"&gt;
    /// &lt;parameter name="postruntime" type="double"&gt;0&lt;/parameter&gt;...&lt;node .../&gt;&lt;/node&gt;&lt;/project&gt;
    /// (comment="..." when set, visible="false" when hidden; transformation="VerbalTable" and
    /// &lt;verbal min="0" max="0" text="Off"/&gt; for a channel's transformation mode and verbal table).
    /// </summary>
    public static class MalProject
    {
        /// <summary>The host's version, written into every saved project.</summary>
        public static readonly Version HostVersion = new Version(18, 2, 0);

        /// <summary>Builds the tree of a project file with the plug-in's nodes and extensions; calls no hook.</summary>
        public static MalConfiguration Load(string path, MalPlugIn plugIn)
        {
            XElement project = XDocument.Load(path, LoadOptions.PreserveWhitespace).Root;
            var nodes = new List<MalNode>();
            MalNode root = ReadNode(project.Element("node"), plugIn, nodes);
            var configuration = root as MalConfiguration
                ?? throw new InvalidDataException($"{path}: the top node ({root.TypeName}) is not a configuration.");
            configuration.Version = Version.Parse((string)project.Attribute("version"));
            foreach (MalNode node in nodes)
            {
                plugIn.CreateExtension(node);
            }
            return configuration;
        }

        /// <summary>A copy of the node with its parameters and children, made as Load makes nodes; not in a tree, without extensions.</summary>
        internal static MalNode Copy(MalNode node)
        {
            return ReadNode(WriteNode(node), node.PlugIn, new List<MalNode>());
        }

        /// <summary>Writes the configuration's tree as a project file.</summary>
        public static void Save(MalConfiguration configuration, string path)
        {
            var settings = new XmlWriterSettings { Indent = true, NewLineHandling = NewLineHandling.Entitize };
            using (XmlWriter writer = XmlWriter.Create(path, settings))
            {
                new XElement("project", new XAttribute("version", HostVersion.ToString(3)), WriteNode(configuration)).Save(writer);
            }
        }

        private static MalNode ReadNode(XElement element, MalPlugIn plugIn, List<MalNode> nodes)
        {
            MalNode node = plugIn.NewNode((string)element.Attribute("typeName"), (string)element.Attribute("name"));
            node.Active = (bool?)element.Attribute("active") ?? true;
            node.Visible = (bool?)element.Attribute("visible") ?? true;
            node.Comment = (string)element.Attribute("comment") ?? string.Empty;
            nodes.Add(node);
            foreach (XElement parameter in element.Elements("parameter"))
            {
                node.SetParameter((string)parameter.Attribute("name"), MalValues.Parse((string)parameter.Attribute("type"), parameter.Value));
            }
            if (element.Attribute("transformation") != null)
            {
                node.TransformationMode = (TransformationMode)Enum.Parse(typeof(TransformationMode), (string)element.Attribute("transformation"));
            }
            foreach (XElement point in element.Elements("verbal"))
            {
                node.AddVerbalTablePoint((double)point.Attribute("min"), (double)point.Attribute("max"), (string)point.Attribute("text"));
            }
            foreach (XElement child in element.Elements("node"))
            {
                node.Insert(ReadNode(child, plugIn, nodes), node.ChildMalNodeList.Count);
            }
            return node;
        }

        private static XElement WriteNode(MalNode node)
        {
            var element = new XElement("node",
                new XAttribute("typeName", node.TypeName),
                new XAttribute("name", node.Name),
                new XAttribute("active", node.Active));
            if (!string.IsNullOrEmpty(node.Comment))
            {
                element.Add(new XAttribute("comment", node.Comment));
            }
            if (!node.Visible)
            {
                element.Add(new XAttribute("visible", false));
            }
            foreach (string name in node.GetParameterList())
            {
                object value = node.GetParameter(name) ?? string.Empty;
                string type = MalValues.TypeName(value.GetType())
                    ?? throw new NotSupportedException($"Parameter '{name}' of node '{node.Reference}' has type {value.GetType()}, which a project file cannot hold.");
                element.Add(new XElement("parameter", new XAttribute("name", name), new XAttribute("type", type), MalValues.Format(value)));
            }
            if (node.TransformationMode != TransformationMode.Off)
            {
                element.Add(new XAttribute("transformation", node.TransformationMode));
            }
            for (int i = 0; i < ((node as MalChannel)?.VerbalTableSize ?? 0); i++)
            {
                double min = 0, max = 0;
                string text = null;
                ((MalChannel)node).GetVerbalTablePoint(i, ref min, ref max, ref text);
                element.Add(new XElement("verbal", new XAttribute("min", min), new XAttribute("max", max), new XAttribute("text", text)));
            }
            element.Add(node.ChildMalNodeList.Cast<MalNode>().Select(WriteNode));
            return element;
        }
    }

    /// <summary>Typed parameter values: the type names of the project and description files, invariant text, conversions.</summary>
    internal static class MalValues
    {
        private static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>
        {
            { "bool", typeof(bool) }, { "byte", typeof(byte) }, { "sbyte", typeof(sbyte) }, { "short", typeof(short) },
            { "ushort", typeof(ushort) }, { "int", typeof(int) }, { "uint", typeof(uint) }, { "long", typeof(long) },
            { "ulong", typeof(ulong) }, { "float", typeof(float) }, { "double", typeof(double) }, { "string", typeof(string) }
        };

        /// <summary>The file's name of the type (an enum is written as its underlying type); null if a file cannot hold it.</summary>
        public static string TypeName(Type type)
        {
            Type stored = type.IsEnum ? Enum.GetUnderlyingType(type) : type;
            return Types.FirstOrDefault(t => t.Value == stored).Key;
        }

        public static string Format(object value)
        {
            if (value.GetType().IsEnum)
            {
                value = System.Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
            }
            switch (value)
            {
                case bool b: return b ? "true" : "false";
                case double d: return d.ToString("R", CultureInfo.InvariantCulture);
                case float f: return f.ToString("R", CultureInfo.InvariantCulture);
                default: return System.Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        public static object Parse(string typeName, string text)
        {
            return Convert(text ?? string.Empty, TypeOf(typeName));
        }

        /// <summary>The type of the file's type name.</summary>
        public static Type TypeOf(string typeName)
        {
            if (!Types.TryGetValue(typeName ?? string.Empty, out Type type))
            {
                throw new FormatException($"Unknown parameter type '{typeName}'.");
            }
            return type;
        }

        /// <summary>The value as the type (strings are parsed in the invariant culture).</summary>
        public static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type.IsEnum)
            {
                return value is string name ? Enum.Parse(type, name) : Enum.ToObject(type, value);
            }
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
