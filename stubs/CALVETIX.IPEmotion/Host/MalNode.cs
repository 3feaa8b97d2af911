// Host stand-in: the IPEmotion host's in-memory project tree node (implements the MAL API's IMalNode).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Acquisition.MalApiEx;
using CALVETIX.Shared.Types;

namespace CALVETIX.IPEmotion.Host
{
    /// <summary>A status message shown at a node (Id is null for messages not kept by id).</summary>
    public class MalStatusMessage
    {
        public MalStatusMessage(StatusType type, string text, ushort? id)
        {
            Type = type;
            Text = text;
            Id = id;
        }

        public StatusType Type { get; }
        public string Text { get; }
        public ushort? Id { get; }
    }

    /// <summary>A node of the project tree: name, typed parameters, children and the plug-in's extension.</summary>
    public class MalNode : IMalNodeEx
    {
        private readonly OrderedDictionary parameters = new OrderedDictionary();
        private readonly List<Tuple<double, double, string>> verbalTable = new List<Tuple<double, double, string>>();
        private string name;

        public string Name
        {
            get => name;
            set
            {
                if (value == name)
                {
                    return;
                }
                List<IMalNode> subtree = Subtree().ToList();
                List<string> oldReferences = subtree.Select(n => n.Reference).ToList();
                string oldName = name;
                name = value;
                var renamed = new Dictionary<string, string>();
                // A reference that another node still has goes on naming that node.
                var kept = new HashSet<string>(Root.Subtree().Except(subtree).Select(n => n.Reference));
                for (int i = 0; i < subtree.Count; i++)
                {
                    if (!kept.Contains(oldReferences[i]))
                    {
                        renamed[oldReferences[i]] = subtree[i].Reference;
                    }
                    (subtree[i] as MalChannel)?.RaiseReferenceChanged(new ReferenceChangedEventArgs(subtree[i].Reference, oldReferences[i], value, oldName));
                }
                foreach (MalNode node in Root.Subtree())
                {
                    node.UpdateReferences(renamed);
                }
            }
        }

        /// <summary>The host prints a node as its name (the plug-in names bus statistic signals so).</summary>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>Follows renamed nodes (old reference to new) in parameters that hold a reference.</summary>
        internal virtual void UpdateReferences(Dictionary<string, string> renamed)
        {
        }

        public string Comment { get; set; } = string.Empty;
        public bool Active { get; set; } = true;
        public bool Visible { get; set; } = true;
        public string TypeName { get; internal set; }
        public string TypeId { get; internal set; } = string.Empty;
        public string ExternalSource { get; set; } = string.Empty;
        public string CustomDirectory { get; set; } = string.Empty;
        public double SampleRate => Get("SampleRate", 1.0);

        /// <summary>The plug-in this node's TypeName is described by (creates the children of AddComponent).</summary>
        public MalPlugIn PlugIn { get; internal set; }

        public string Reference
        {
            get
            {
                var names = new List<string> { Name };
                for (IMalNode node = this is IMalSystem ? null : ParentMalNode; node != null && !(node is IMalSystem); node = node.ParentMalNode)
                {
                    names.Insert(0, node.Name);
                }
                return string.Join("/", names);
            }
        }

        // Tree

        public IMalNodeExtension Extension { get; internal set; }
        public IMalNodeExtension ParentExtension => ParentMalNode?.Extension;
        public IMalNode ParentMalNode { get; internal set; }
        public List<IMalNode> ChildMalNodeList { get; } = new List<IMalNode>();
        public List<IMalNodeExtension> ChildExtensionList => ChildMalNodeList.Where(n => n.Extension != null).Select(n => n.Extension).ToList();
        public IMalSystem MalSystem => AncestorOrSelf<IMalSystem>();
        public IMalConfiguration MalConfiguration => AncestorOrSelf<IMalConfiguration>();
        public IMalDescription MalDescription => Host.MalDescription.Shared;

        public event CancelEventHandler MalNodeDeletion;

        /// <summary>Raises MalNodeDeletion; returns whether a handler cancelled the deletion.</summary>
        internal bool RaiseMalNodeDeletion()
        {
            var e = new CancelEventArgs();
            MalNodeDeletion?.Invoke(this, e);
            return e.Cancel;
        }

        public IMalNode AddComponent(string typeName)
        {
            int number = 1;
            while (ChildMalNodeList.Any(n => n.Name == typeName + " " + number))
            {
                number++;
            }
            MalNode node = PlugIn.NewNode(typeName, typeName + " " + number);
            Insert(node, ChildMalNodeList.Count);
            PlugIn.CreateExtension(node);
            return node;
        }

        public void RemoveComponent(IMalNode node, bool userDelete = true)
        {
            if (ChildMalNodeList.Remove(node))
            {
                ((MalNode)node).ParentMalNode = null;
            }
        }

        public void MoveComponent(IMalNode node, int index)
        {
            ChildMalNodeList.Remove(node);
            ChildMalNodeList.Insert(Math.Min(index, ChildMalNodeList.Count), node);
        }

        public void ChangeComponent(IMalNode node, string newTypeName)
        {
            var old = (MalNode)node;
            int index = ChildMalNodeList.IndexOf(old);
            MalNode replacement = PlugIn.NewNode(newTypeName, old.Name);
            replacement.Comment = old.Comment;
            replacement.Active = old.Active;
            replacement.Visible = old.Visible;
            foreach (string parameterName in old.GetParameterList())
            {
                replacement.SetParameter(parameterName, old.GetParameter(parameterName));
            }
            // The new node takes the children, each where the host's add check lets it in; the old one leaves the tree with its
            // parent and copies of them, for the parent's OnChangeNotification.
            List<IMalNode> children = old.ChildMalNodeList.ToList();
            old.ChildMalNodeList.Clear();
            ChildMalNodeList.Remove(old);
            children.ForEach(x => old.Insert(MalProject.Copy((MalNode)x), old.ChildMalNodeList.Count));
            old.Subtree().Skip(1).ToList().ForEach(x => PlugIn.CreateExtension((MalNode)x));
            Insert(replacement, index);
            PlugIn.CreateExtension(replacement);
            children.ForEach(x => replacement.InsertAllowed((MalNode)x));
        }

        /// <summary>Puts the node below this one if the host's add check lets it in, then its children likewise, one by one.</summary>
        private void InsertAllowed(MalNode node)
        {
            List<IMalNode> children = node.ChildMalNodeList.ToList();
            node.ChildMalNodeList.Clear();
            if (PlugIn.MayAdd(this, node.TypeName))
            {
                Insert(node, ChildMalNodeList.Count);
                children.ForEach(x => node.InsertAllowed((MalNode)x));
            }
        }

        /// <summary>Puts the node at the index among the children (the host's tree building).</summary>
        internal void Insert(MalNode node, int index)
        {
            node.ParentMalNode = this;
            ChildMalNodeList.Insert(index, node);
        }

        public IMalNode GetAncestorOfType(string typeName)
        {
            return Ancestors().FirstOrDefault(n => n.TypeName == typeName);
        }

        public IMalNode GetAncestorOfType(Type type)
        {
            return Ancestors().FirstOrDefault(n => type.IsInstanceOfType(n) || type.IsInstanceOfType(n.Extension));
        }

        public List<IMalNode> GetChildListOfType(string typeName, bool includeGrandChildren = true)
        {
            var nodes = includeGrandChildren ? Subtree().Skip(1) : ChildMalNodeList;
            return nodes.Where(n => n.TypeName == typeName).ToList();
        }

        public IMalNode GetFirstChildOfType(string typeName, bool includeGrandChildren = true)
        {
            return GetChildListOfType(typeName, includeGrandChildren).FirstOrDefault();
        }

        public List<IMalChannel> GetChannelList()
        {
            return Subtree().Skip(1).OfType<IMalChannel>().ToList();
        }

        public List<IMalChannel> GetActiveChannelList()
        {
            if (!Active || Ancestors().Any(n => !n.Active))
            {
                return new List<IMalChannel>();
            }
            return Subtree(n => n.Active).Skip(1).OfType<IMalChannel>().ToList();
        }

        /// <summary>This node and its descendants, depth first (only into children that pass the filter).</summary>
        internal IEnumerable<IMalNode> Subtree(Func<IMalNode, bool> filter = null)
        {
            yield return this;
            foreach (MalNode child in ChildMalNodeList.ToList())
            {
                if (filter == null || filter(child))
                {
                    foreach (IMalNode node in child.Subtree(filter))
                    {
                        yield return node;
                    }
                }
            }
        }

        private IEnumerable<IMalNode> Ancestors()
        {
            for (IMalNode node = ParentMalNode; node != null; node = node.ParentMalNode)
            {
                yield return node;
            }
        }

        /// <summary>The node of the tree with the reference, or null.</summary>
        protected IMalNode NodeByReference(string reference)
        {
            return string.IsNullOrEmpty(reference) ? null : Root.Subtree().FirstOrDefault(n => n.Reference == reference);
        }

        private MalNode Root => ParentMalNode == null ? this : ((MalNode)ParentMalNode).Root;

        private T AncestorOrSelf<T>() where T : class
        {
            return this as T ?? Ancestors().OfType<T>().FirstOrDefault();
        }

        // Parameters (each value keeps its CLR type as set)

        public object GetParameter(string name)
        {
            if (!parameters.Contains(name))
            {
                throw new KeyNotFoundException($"Node '{Reference}' ({TypeName}) has no parameter '{name}'.");
            }
            return parameters[name];
        }

        public void SetParameter(string name, object value)
        {
            parameters[name] = value;
        }

        public object ReadParameterValue(string name, object defaultValue)
        {
            return parameters.Contains(name) ? parameters[name] : defaultValue;
        }

        public void WriteParameterValue(string name, object value)
        {
            parameters[name] = value;
        }

        public bool HasParameterValue(string name)
        {
            return parameters.Contains(name);
        }

        public void RemoveParameterValue(string name)
        {
            parameters.Remove(name);
        }

        public List<string> GetParameterList()
        {
            return parameters.Keys.Cast<string>().ToList();
        }

        public string FormatParameterValue(string name, object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public object ScanParameterValue(string name, object value, ref string error)
        {
            Type type = ReadParameterValue(name, null)?.GetType() ?? value?.GetType() ?? typeof(string);
            try
            {
                return MalValues.Convert(Convert.ToString(value, CultureInfo.InvariantCulture), type);
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException || e is ArgumentException)
            {
                error = e.Message;
                return null;
            }
        }

        /// <summary>The parameter's value as T (converted if stored as another type), or the default when absent.</summary>
        protected T Get<T>(string name, T defaultValue)
        {
            object value = ReadParameterValue(name, null);
            return value == null ? defaultValue : (T)MalValues.Convert(value, typeof(T));
        }

        protected void Set(string name, object value)
        {
            SetParameter(name, value);
        }

        // Status and messages

        public List<MalStatusMessage> StatusMessages { get; } = new List<MalStatusMessage>();

        public void AddStatus(ushort id, StatusType type, string text)
        {
            RemoveStatus(id);
            StatusMessages.Add(new MalStatusMessage(type, text, id));
        }

        public void RemoveStatus(ushort id)
        {
            StatusMessages.RemoveAll(m => m.Id == id);
        }

        public void ClearStatus()
        {
            StatusMessages.Clear();
        }

        public void AddStatusInformation(string text)
        {
            StatusMessages.Add(new MalStatusMessage(StatusType.Information, text, null));
        }

        public void AddStatusExclamation(string text)
        {
            StatusMessages.Add(new MalStatusMessage(StatusType.Warning, text, null));
        }

        public void AddPopupMessage(StatusType type, string text)
        {
            StatusMessages.Add(new MalStatusMessage(type, text, null));
        }

        public void AddLoggingError(DateTime time, string text)
        {
            StatusMessages.Add(new MalStatusMessage(StatusType.Error, time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + " " + text, null));
        }

        public void TraceInformation(string text)
        {
            Trace.TraceInformation(text);
        }

        public void SetCurrentOperation(string text)
        {
            Trace.WriteLine(text, "Current operation");
        }

        // Scaling

        public TransformationMode TransformationMode { get; set; }

        public void AddVerbalTablePoint(double min, double max, string text)
        {
            verbalTable.Add(Tuple.Create(min, max, text));
        }

        /// <summary>The verbal table (min, max, text) added by AddVerbalTablePoint.</summary>
        protected IReadOnlyList<Tuple<double, double, string>> VerbalTable => verbalTable;

        public string DoExportToCanDb(string fileName, string typeName, double baudRate)
        {
            return MalCanDbExport.Write(this, fileName, typeName, baudRate);
        }
    }
}
