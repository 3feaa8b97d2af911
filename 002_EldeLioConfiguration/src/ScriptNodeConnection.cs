using System.Collections.Generic;
using System.Linq;

namespace EldeLio
{
    /// <summary>
    /// Saves connections between single scripts to combine dependend signals in on datafile
    /// </summary>
    class ScriptNodeConnection
    {
        /// <summary>
        /// Names of signals from script
        /// </summary>
        private HashSet<string> _signalNames;
        /// <summary>
        /// Names of triggers from script
        /// </summary>
        private HashSet<string> _triggerNames;

        /// <summary>
        /// Names of signals used in script
        /// </summary>
        private HashSet<string> _neededSignalNames;
        /// <summary>
        /// Names of triggers used in script
        /// </summary>
        private HashSet<string> _neededTriggerNames;
        /// <summary>
        /// List of parent nodes
        /// </summary>
        private List<ScriptNodeConnection> _sourceNodes;
        /// <summary>
        /// List of child nodes
        /// </summary>
        private List<ScriptNodeConnection> _targetNodes;
        /// <summary>
        /// List of open indizes from parent nodes
        /// </summary>
        private List<int> _sourceUnprocessedNodes;
        /// <summary>
        /// List of open indizes from child nodes
        /// </summary>
        private List<int> _targetUnprocessedNodes;

        /// <summary>
        /// Own node from the MALNode structure
        /// </summary>
        public Script ScriptNode { get; private set; }


        /// <summary>
        /// A link is made only when the source exports a signal or trigger that the target imports.
        /// </summary>
        private static void LinkConnectionNodes(ref ScriptNodeConnection linkSource, ScriptNodeConnection linkTarget)
        {
            // no connection between nodes
            if (!linkSource._signalNames.Any(x => linkTarget._neededSignalNames.Contains(x)) && !linkSource._triggerNames.Any(x => linkTarget._neededTriggerNames.Contains(x)))
                return;

            // The lists are created only when the first link is made, so null means no links and
            // every reader must check for it.
            if (linkTarget._sourceNodes == null)
            {
                linkTarget._sourceNodes = new List<ScriptNodeConnection>();
                linkTarget._sourceUnprocessedNodes = new List<int>();
            }

            // The index is taken before the add, so the unprocessed list holds positions into
            // _sourceNodes. For example, a third source gets value 2.
            linkTarget._sourceUnprocessedNodes.Add(linkTarget._sourceNodes.Count);
            linkTarget._sourceNodes.Add(linkSource);


            if (linkSource._targetNodes == null)
            {
                linkSource._targetNodes = new List<ScriptNodeConnection>();
                linkSource._targetUnprocessedNodes = new List<int>();
            }
            linkSource._targetUnprocessedNodes.Add(linkSource._targetNodes.Count);
            linkSource._targetNodes.Add(linkTarget);
        }


        /// <summary>
        /// Check if script node connection still has unprepared script signals/connections
        /// </summary>
        /// <param name="scriptConnections">Nodes to check</param>
        /// <returns>True if at least one node has open script signals/connectios, False if all nodes are prepared</returns>
        public static bool HasUnprocessedNodes(List<ScriptNodeConnection> scriptConnections)
        {
            // Only incoming links count here. A node with no sources is never reported as
            // unprocessed.
            foreach (var scriptConnection in scriptConnections)
            {
                if ((scriptConnection._sourceUnprocessedNodes != null) && (scriptConnection._sourceUnprocessedNodes.Count != 0))
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Creates new script node connection for a script node (MALNode) and links it to the other minor script connection
        /// </summary>
        /// <param name="scriptNode">Own MALNode</param>
        /// <param name="scriptConnections">List of minor script node connections where node (HEADER!) can be added</param>
        /// <param name="hasErrors">Parameter sets if an error occured</param>
        /// <returns>Created Unit; hasErrors is True if the script update reported an error</returns>
        public static ScriptNodeConnection CreateConnectionNode(Script scriptNode, ref List<ScriptNodeConnection> scriptConnections, out bool hasErrors)
        {
            // The script is updated first so that the last exported and imported lists are
            // current. An error message does not stop node creation; it only sets hasErrors.
            string exportErrorMessage = scriptNode.UpdateScript(true, false);
            hasErrors = !string.IsNullOrEmpty(exportErrorMessage);
            var newScriptNodeConnection = new ScriptNodeConnection()
            {
                _signalNames = new HashSet<string>(scriptNode.LastExportedSignals.Select(x => x.FullName)),
                _triggerNames = new HashSet<string>(scriptNode.LastExportedTriggers.Select(x => x.Name)),
                _neededSignalNames = new HashSet<string>(scriptNode.LastUsedImportSignals),
                _neededTriggerNames = new HashSet<string>(scriptNode.LastUsedImportTriggers),
                ScriptNode = scriptNode
            };

            // Each existing node is linked in both directions. Two scripts that feed each other
            // therefore both get a source and neither becomes a start node.
            for (var index = 0; index < scriptConnections.Count; index++)
            {
                var sourceNode = scriptConnections[index];
                LinkConnectionNodes(ref newScriptNodeConnection, sourceNode);
                LinkConnectionNodes(ref sourceNode, newScriptNodeConnection);
                scriptConnections[index] = sourceNode;
            }
            return newScriptNodeConnection;
        }


        /// <summary>
        /// Finds start nodes in minor script connections
        /// </summary>
        /// <param name="scriptConnections">All minor script connections</param>
        /// <returns>Found Units</returns>
        public static List<ScriptNodeConnection> StartNodes(List<ScriptNodeConnection> scriptConnections)
        {
            var retval = new List<ScriptNodeConnection>();
            foreach (var scriptConnection in scriptConnections)
            {
                // Start nodes are those with no incoming link, so nothing has to be processed
                // before them.
                if ((scriptConnection._sourceNodes == null) || (scriptConnection._sourceNodes.Count == 0))
                {
                    retval.Add(scriptConnection);
                }
            }
            return retval;
        }


        /// <summary>
        /// Sorts given script connections so that items can be processed
        /// </summary>
        /// <param name="startItems">All Start connections</param>
        /// <returns>Sorted minor script connections</returns>
        public static List<ScriptNodeConnection> SortConnections(List<ScriptNodeConnection> startItems)
        {
            // start items should be independed nodes
            var retval = new List<ScriptNodeConnection>();
            // The caller's startItems list is consumed here: entries are removed and reached
            // targets are appended. A target is queued only once all of its sources have been
            // placed.
            while (startItems.Count > 0)
            {
                var scriptConnection = startItems[0];
                startItems.Remove(scriptConnection);

                // A node that was placed again is moved to the end, so its latest position, after
                // all its sources, is the one that counts.
                if (retval.Contains(scriptConnection))
                {
                    retval.Remove(scriptConnection);
                }
                retval.Add(scriptConnection);

                for (var i = 0; (scriptConnection._targetNodes != null) && (i < scriptConnection._targetNodes.Count); i++)
                {
                    var targetNode = scriptConnection._targetNodes[i];
                    // This removes by value, not by position. The value equals this source's index
                    // in _sourceNodes, because that is what LinkConnectionNodes stored. An index
                    // of -1 removes nothing.
                    targetNode._sourceUnprocessedNodes.Remove(targetNode._sourceNodes.IndexOf(scriptConnection));

                    // if last source item added to node, add it to start items
                    if (targetNode._sourceUnprocessedNodes.Count == 0)
                    {
                        startItems.Add(targetNode);
                    }

                    // The target-side list is updated the same way, but the sort never reads it.
                    scriptConnection._targetUnprocessedNodes.Remove(scriptConnection._targetNodes.IndexOf(targetNode));
                }
            }
            // Nodes that lie in a cycle, or are reachable only through one, never reach a count of
            // zero. They are missing from the result, and HasUnprocessedNodes still reports true.
            return retval;
        }
    }
}
