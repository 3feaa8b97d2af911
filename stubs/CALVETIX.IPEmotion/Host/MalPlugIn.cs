// Host stand-in: loads a plug-in assembly and its node description, creates nodes with their extensions and calls hooks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Xml.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace CALVETIX.IPEmotion.Host
{
    /// <summary>What the plug-in's node description says about one TypeName.</summary>
    public class MalNodeDescription
    {
        public string TypeName { get; set; }
        /// <summary>The host node class (MalNode or one of its kinds).</summary>
        public Type Kind { get; set; }
        /// <summary>The plug-in class of the node's extension; null for none.</summary>
        public Type Extension { get; set; }
        public string TypeId { get; set; } = string.Empty;
        public List<KeyValuePair<string, object>> Parameters { get; } = new List<KeyValuePair<string, object>>();
        /// <summary>Parameters given a type without a value: the node doesn't hold them, the host's edits type them.</summary>
        public Dictionary<string, Type> ParameterTypes { get; } = new Dictionary<string, Type>();
        /// <summary>Hooks named otherwise: (validation or notification, the property or parameter they serve, the hook).</summary>
        public List<Tuple<string, string, string>> Hooks { get; } = new List<Tuple<string, string, string>>();
    }

    /// <summary>
    /// A loaded plug-in: its assembly and its node description, the data file "&lt;assembly name&gt;.mal.xml" next to the dll:
    /// &lt;description&gt;&lt;node typeName="..." kind="MalChannel" extension="EldeLio.TimeSignal" typeId="..."&gt;
    /// &lt;parameter name="..." type="double" value="..."/&gt;&lt;/node&gt;...&lt;/description&gt;.
    /// A TypeName without an entry is a plain MalNode whose extension is the class EldeLio.&lt;TypeName&gt;, if there is one.
    /// A class the assembly does not have (yet) gives nodes without extension.
    /// &lt;class name="EldeLio.Signal"&gt;&lt;parameter .../&gt;&lt;/class&gt; gives defaults to every node whose extension is or
    /// derives from the class (a base class's first, the TypeName's own last).
    /// &lt;parameter name="..." type="bool"/&gt; without a value only types a parameter that the plug-in reads with a default.
    /// &lt;validation name="pin" hook="ValidateParameterPin"/&gt; and &lt;notification name="BitCount" hook="BitCountChanged"/&gt;
    /// name the hooks that serve a property or parameter under a name of their own.
    /// </summary>
    public class MalPlugIn
    {
        /// <summary>Per TypeName the parent's predicate that the host asks before adding a node of it (&lt;add typeName=".." predicate=".."/&gt;).</summary>
        private readonly Dictionary<string, string> addPredicates = new Dictionary<string, string>();
        /// <summary>Per TypeName the classes one of which the parent's extension must be or derive from (&lt;add typeName=".." parents=".."/&gt;).</summary>
        private readonly Dictionary<string, Type[]> addParents = new Dictionary<string, Type[]>();
        private readonly Dictionary<string, MalNodeDescription> descriptions = new Dictionary<string, MalNodeDescription>();
        private readonly Dictionary<Type, List<KeyValuePair<string, object>>> classDefaults = new Dictionary<Type, List<KeyValuePair<string, object>>>();
        private readonly Dictionary<Type, Dictionary<string, Type>> classTypes = new Dictionary<Type, Dictionary<string, Type>>();
        private readonly Dictionary<Type, List<Tuple<string, string, string>>> classHooks = new Dictionary<Type, List<Tuple<string, string, string>>>();

        public MalPlugIn(string assemblyPath)
        {
            Assembly = Assembly.LoadFrom(assemblyPath);
            string descriptionPath = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(assemblyPath)), Assembly.GetName().Name + ".mal.xml");
            XElement root = XDocument.Load(descriptionPath).Root;
            foreach (XElement element in root.Elements("add"))
            {
                if (element.Attribute("predicate") != null)
                {
                    addPredicates.Add((string)element.Attribute("typeName"), (string)element.Attribute("predicate"));
                }
                if (element.Attribute("parents") != null)
                {
                    addParents.Add((string)element.Attribute("typeName"), ((string)element.Attribute("parents")).Split(' ')
                        .Select(x => Assembly.GetType(x) ?? throw new ArgumentException($"No plug-in class '{x}'.")).ToArray());
                }
            }
            foreach (XElement element in root.Elements("node"))
            {
                var description = new MalNodeDescription
                {
                    TypeName = (string)element.Attribute("typeName"),
                    Kind = KindType((string)element.Attribute("kind") ?? nameof(MalNode)),
                    TypeId = (string)element.Attribute("typeId") ?? string.Empty
                };
                description.Extension = ExtensionType((string)element.Attribute("extension") ?? "EldeLio." + description.TypeName);
                description.Parameters.AddRange(Parameters(element));
                ParameterTypes(element, description.ParameterTypes);
                description.Hooks.AddRange(Hooks(element));
                descriptions.Add(description.TypeName, description);
            }
            foreach (XElement element in root.Elements("class"))
            {
                string className = (string)element.Attribute("name");
                Type type = Assembly.GetType(className) ?? throw new ArgumentException($"No plug-in class '{className}'.");
                classDefaults.Add(type, Parameters(element));
                ParameterTypes(element, classTypes[type] = new Dictionary<string, Type>());
                classHooks.Add(type, Hooks(element));
            }
        }

        private static List<KeyValuePair<string, object>> Parameters(XElement element)
        {
            return element.Elements("parameter").Where(x => x.Attribute("value") != null).Select(x => new KeyValuePair<string, object>((string)x.Attribute("name"),
                MalValues.Parse((string)x.Attribute("type"), (string)x.Attribute("value")))).ToList();
        }

        private static void ParameterTypes(XElement element, Dictionary<string, Type> types)
        {
            foreach (XElement parameter in element.Elements("parameter").Where(x => x.Attribute("value") == null))
            {
                types.Add((string)parameter.Attribute("name"), MalValues.TypeOf((string)parameter.Attribute("type")));
            }
        }

        private static List<Tuple<string, string, string>> Hooks(XElement element)
        {
            return element.Elements().Where(x => x.Name == "validation" || x.Name == "notification")
                .Select(x => Tuple.Create(x.Name.LocalName, (string)x.Attribute("name"), (string)x.Attribute("hook"))).ToList();
        }

        public Assembly Assembly { get; }

        /// <summary>The hooks (kind "validation" or "notification") that the description names for a property or parameter of the TypeName.</summary>
        public IEnumerable<string> Hooks(string typeName, string kind, string name)
        {
            MalNodeDescription description = Describe(typeName);
            return description.Hooks.Concat(Classes(description).Where(classHooks.ContainsKey).SelectMany(x => classHooks[x]))
                .Where(x => x.Item1 == kind && x.Item2 == name).Select(x => x.Item3);
        }

        /// <summary>The type the description gives a parameter of the TypeName without a value (its own entry, else a class's); null for none.</summary>
        public Type ParameterType(string typeName, string name)
        {
            MalNodeDescription description = Describe(typeName);
            return new[] { description.ParameterTypes }.Concat(Classes(description).Where(classTypes.ContainsKey).Select(x => classTypes[x]))
                .Where(x => x.ContainsKey(name)).Select(x => x[name]).FirstOrDefault();
        }

        /// <summary>The TypeName's extension class and its base classes, the extension's own first.</summary>
        private static IEnumerable<Type> Classes(MalNodeDescription description)
        {
            for (Type type = description.Extension; type != null; type = type.BaseType)
            {
                yield return type;
            }
        }

        /// <summary>The description of the TypeName (the default one when the file has no entry).</summary>
        public MalNodeDescription Describe(string typeName)
        {
            if (descriptions.TryGetValue(typeName, out MalNodeDescription description))
            {
                return description;
            }
            return new MalNodeDescription { TypeName = typeName, Kind = typeof(MalNode), Extension = ExtensionType("EldeLio." + typeName) };
        }

        /// <summary>The plug-in class of that name if the assembly has it and it can be created (null otherwise).</summary>
        private Type ExtensionType(string className)
        {
            Type type = Assembly.GetType(className);
            return type != null && !type.IsAbstract ? type : null;
        }

        /// <summary>A new node of the TypeName with its extension (not in a tree; no hook called).</summary>
        public MalNode CreateNode(string typeName, string name)
        {
            MalNode node = NewNode(typeName, name);
            CreateExtension(node);
            return node;
        }

        /// <summary>A new node of the described kind with the default parameters of its classes and TypeName, still without extension.</summary>
        internal MalNode NewNode(string typeName, string name)
        {
            MalNodeDescription description = Describe(typeName);
            var node = (MalNode)Activator.CreateInstance(description.Kind);
            node.PlugIn = this;
            node.TypeName = typeName;
            node.TypeId = description.TypeId;
            node.Name = name;
            foreach (KeyValuePair<string, object> parameter in Classes(description).Reverse().Where(classDefaults.ContainsKey).SelectMany(x => classDefaults[x]).Concat(description.Parameters))
            {
                node.SetParameter(parameter.Key, parameter.Value);
            }
            return node;
        }

        /// <summary>Creates the node's extension and hands it the node (its non-public SetMalNode).</summary>
        internal void CreateExtension(MalNode node)
        {
            Type type = Describe(node.TypeName).Extension;
            if (type == null)
            {
                return;
            }
            var extension = (IMalNodeExtension)Activator.CreateInstance(type, true);
            node.Extension = extension;
            MethodInfo setMalNode = type.GetMethod("SetMalNode", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, new[] { typeof(IMalNode) }, null) ?? throw new MissingMethodException(type.FullName, "SetMalNode");
            Invoke(setMalNode, extension, new object[] { node });
        }

        /// <summary>
        /// The host's check before it adds a node of the TypeName below the parent: the parent's ValidateAddComponent and the
        /// predicate the description names for the TypeName, where the parent has them; a false refuses. A TypeName for which
        /// the description names parents goes only below those.
        /// </summary>
        public bool MayAdd(IMalNode parent, string typeName)
        {
            return (!addParents.TryGetValue(typeName, out Type[] parents) || parents.Any(x => x.IsInstanceOfType(parent.Extension)))
                && CallHook(parent, "ValidateAddComponent", typeName) as bool? != false
                && (!addPredicates.TryGetValue(typeName, out string predicate) || CallHook(parent, predicate, typeName) as bool? != false);
        }

        /// <summary>
        /// Calls the public or protected instance method of the node's extension with the name (and as many arguments)
        /// if there is one, and returns its result; null when there is no extension or no such method.
        /// </summary>
        public static object CallHook(IMalNode node, string hookName, params object[] args)
        {
            MethodInfo method = FindHook(node.Extension, hookName, args);
            if (method == null)
            {
                return null;
            }
            ParameterInfo[] parameters = method.GetParameters();
            object[] values = args.Select((a, i) => MalValues.Convert(a, parameters[i].ParameterType)).ToArray();
            return Invoke(method, node.Extension, values);
        }

        /// <summary>The hook with as many parameters as arguments; of overloads, the one the arguments' types fit.</summary>
        private static MethodInfo FindHook(object extension, string hookName, object[] args)
        {
            for (Type type = extension?.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == hookName && m.GetParameters().Length == args.Length && (m.IsPublic || m.IsFamily || m.IsFamilyOrAssembly))
                    .OrderBy(m => m.GetParameters().Where((p, i) => args[i] != null && !p.ParameterType.IsInstanceOfType(args[i])).Count())
                    .FirstOrDefault();
                if (method != null)
                {
                    return method;
                }
            }
            return null;
        }

        private static object Invoke(MethodInfo method, object target, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private static Type KindType(string kind)
        {
            Type type = typeof(MalNode).Assembly.GetType(typeof(MalNode).Namespace + "." + kind);
            if (type == null || !typeof(MalNode).IsAssignableFrom(type))
            {
                throw new ArgumentException($"No host node kind '{kind}'.", nameof(kind));
            }
            return type;
        }
    }
}
