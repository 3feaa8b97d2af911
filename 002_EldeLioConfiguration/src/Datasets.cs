/*
 * Finds the child of a system node whose extension is a Datasets object, then walks down from it
 * to gather dataset nodes, their file-format children, grandchildren that implement IMethod,
 * special-settings groups and project-settings nodes. Each system-level collector finds the
 * Datasets node, calls the matching per-dataset collector for each child and joins the results in
 * child order. A missing or wrong-kind node gives a new empty list, not null, so calls can be
 * chained without null checks. Two export methods write a "datasets" block for the dataset nodes
 * passed in, and a "dataset_extensions" block for datasets that are not passed in but have
 * passed-in descendants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    /// <summary class="UE">
    /// UE
    /// </summary>
    public class Datasets : LoggerObject, IPatchAfterLoad
    {
        #region Methods

        public override void InitAfterUserCreate()
        {
            InitAfterUserCreateForChildren();
        }

        public bool PatchingDone { get; private set; }

        /// <summary>
        /// The version arguments are not read: every call sets the node active and sets
        /// PatchingDone, whatever version was loaded.
        /// </summary>
        public void PatchAfterLoad(int major, int minor, int revision)
        {
            MalNode.Active = true;

            PatchingDone = true;
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// List.Find returns the first child whose extension is Datasets, or null when none
        /// matches; a null system also gives null, which every caller below treats as "no
        /// datasets".
        /// </summary>
        private static IMalNode GetDatasetsNodeOfSystem(IMalNode malSystem)
        {
            return malSystem == null
                ? null
                : malSystem.ChildMalNodeList.Find(x => x.Extension is Datasets);
        }

        /// <summary class="UE">
        /// UE
        /// </summary>
        public static List<IMalNode> GetDatasetNodesOfSystem(IMalNode malSystem)
        {
            var datasetsNode = GetDatasetsNodeOfSystem(malSystem);

            // Without a Datasets child the caller gets a new empty list; otherwise it gets the
            // Datasets node's child list.
            return datasetsNode == null || !(datasetsNode.Extension is Datasets)
                ? new List<IMalNode>()
                : datasetsNode.ChildMalNodeList;
        }

        /// <summary class="UE">
        /// UE
        /// </summary>
        public static List<IMalNode> GetAllFileFormatNodesOfSystem(IMalSystem malSystem)
        {
            return GetAllFileFormatNodesOfDatasets(GetDatasetsNodeOfSystem(malSystem));
        }

        /// <summary class="UE">
        /// UE
        /// </summary>
        public static List<IMalNode> GetAllFileFormatNodesOfDatasets(IMalNode datasetsNode)
        {
            // The type check means any node other than a Datasets node, such as a system node
            // passed here by mistake, yields an empty list.
            if (datasetsNode == null || !(datasetsNode.Extension is Datasets))
            {
                return new List<IMalNode>();
            }

            var nodes = new List<IMalNode>();

            // Results are joined in child order; a child that is neither Dataset nor
            // DatasetRingbuffer adds nothing, because the per-dataset method returns an empty list
            // for it.
            foreach (var dataset in datasetsNode.ChildMalNodeList)
            {
                nodes.AddRange(GetAllFileFormatNodesOfDataset(dataset));
            }

            return nodes;
        }

        /// <summary class="UE">
        /// UE
        /// </summary>
        public static List<IMalNode> GetAllFileFormatNodesOfDataset(IMalNode datasetNode)
        {
            // Only Dataset and DatasetRingbuffer extensions count as datasets; any other node, or
            // null, gives an empty list.
            if (datasetNode == null ||
            (!(datasetNode.Extension is Dataset) && !(datasetNode.Extension is DatasetRingbuffer)))
            {
                return new List<IMalNode>();
            }

            // Only direct children are checked, and they are matched by extension type, not by
            // type name.
            return datasetNode.ChildMalNodeList.Where(datasetChild => datasetChild.Extension is DatasetFileFormatBase).ToList();
        }

        /// <summary class="UE">
        /// UE
        /// </summary>
        public static List<IMalNode> GetAllIMethodNodesOfSystem(IMalSystem malSystem)
        {
            return GetAllIMethodNodesOfDatasets(GetDatasetsNodeOfSystem(malSystem));
        }

        /// <summary class="UE">
        /// UE
        /// </summary>
        public static List<IMalNode> GetAllIMethodNodesOfDatasets(IMalNode datasetsNode)
        {
            if (datasetsNode == null || !(datasetsNode.Extension is Datasets))
            {
                return new List<IMalNode>();
            }

            var nodes = new List<IMalNode>();

            foreach (var dataset in datasetsNode.ChildMalNodeList)
            {
                nodes.AddRange(GetAllIMethodNodesOfDataset(dataset));
            }

            return nodes;
        }

        /// <summary class="UE">
        /// UE
        /// </summary>
        public static List<IMalNode> GetAllIMethodNodesOfDataset(IMalNode datasetNode)
        {
            if (datasetNode == null ||
            (!(datasetNode.Extension is Dataset) && !(datasetNode.Extension is DatasetRingbuffer)))
            {
                return new List<IMalNode>();
            }

            // Searches two levels down: the grandchildren of every direct child, not only of
            // file-format children, are flattened, and those implementing IMethod are kept. For
            // example, children A (grandchildren m1 as IMethod, x) and B (grandchild m2 as
            // IMethod) yield [m1, m2].
            return datasetNode.ChildMalNodeList.SelectMany(file => file.ChildMalNodeList).Where(fileChild => fileChild.Extension is IMethod).ToList();
        }

        /// <summary class="UE">
        /// UE
        /// </summary>
        public static List<IMalNode> GetAllSpecialDatasetCommentNodesOfDataset(IMalNode datasetNode)
        {
            if (datasetNode == null ||
            (!(datasetNode.Extension is Dataset) && !(datasetNode.Extension is DatasetRingbuffer)))
            {
                return new List<IMalNode>();
            }

            // Groups are matched by type-name string, unlike the extension-type checks elsewhere.
            var groups = datasetNode.ChildMalNodeList.Where(group => group.TypeName == "DatasetSpecialSettings Group").ToList();

            var datasetSpecialProjectSettingsNodes = new List<IMalNode>();
            // Only a dataset with exactly one group contributes. With zero groups, or with two or
            // more, the result stays empty, so duplicate groups silently hide all of their
            // settings nodes.
            if (groups.Count == 1)
            {
                datasetSpecialProjectSettingsNodes =
                    groups[0].ChildMalNodeList.Where(datasetChild => datasetChild.Extension is DatasetSpecialProjectSettings).
                        ToList();
            }
            return datasetSpecialProjectSettingsNodes;
        }

        /// <summary class="UE">
        /// UE
        /// </summary>
        public static List<IMalNode> GetAllSpecialDatasetCommentNodesOfSystem(IMalNode malSystem)
        {
            var datasetsNode = GetDatasetsNodeOfSystem(malSystem);

            if (datasetsNode == null || !(datasetsNode.Extension is Datasets))
            {
                return new List<IMalNode>();
            }

            var datasetSpecialProjectSettingsNodes = new List<IMalNode>();

            // Each child goes through the per-dataset method, which repeats the
            // Dataset/DatasetRingbuffer check, so other children add nothing.
            foreach (var dataset in datasetsNode.ChildMalNodeList)
            {
                datasetSpecialProjectSettingsNodes.AddRange(
                    GetAllSpecialDatasetCommentNodesOfDataset(dataset));
            }
            return datasetSpecialProjectSettingsNodes;
        }

        /// <summary class="UE">
        /// UE
        /// </summary>
        public static List<IMalNode> GetAllSpecialDatasetCommentGroupNodesOfDataset(IMalNode datasetNode)
        {
            if (datasetNode == null ||
                (!(datasetNode.Extension is Dataset) && !(datasetNode.Extension is DatasetRingbuffer)))
            {
                return new List<IMalNode>();
            }

            // Unlike the method above, this returns every matching group, with no limit on the
            // count.
            return datasetNode.ChildMalNodeList.Where(group => group.TypeName == "DatasetSpecialSettings Group").ToList();
        }

        /// <summary class="UE">
        /// UE
        /// </summary>
        public static List<IMalNode> GetAllSpecialDatasetCommentGroupNodesOfSystem(IMalNode malSystem, IMalNode baseDataset = null)
        {
            var datasetsNode = GetDatasetsNodeOfSystem(malSystem);

            if (datasetsNode == null || !(datasetsNode.Extension is Datasets))
            {
                return new List<IMalNode>();
            }

            var datasetSpecialProjectSettingsGroupNodes = new List<IMalNode>();

            foreach (var dataset in datasetsNode.ChildMalNodeList)
            {
                // With baseDataset given, only the child that is the same node (compared with !=)
                // is read. If baseDataset is not a child of this system's Datasets node, the
                // result is empty.
                if (baseDataset != null && baseDataset != dataset)
                {
                    continue;
                }
                var datasetSpecialProjectSettingsGroupNodesPerDataset = GetAllSpecialDatasetCommentGroupNodesOfDataset(dataset);
                datasetSpecialProjectSettingsGroupNodes.AddRange(
                    datasetSpecialProjectSettingsGroupNodesPerDataset);
            }
            return datasetSpecialProjectSettingsGroupNodes;
        }

        /// <summary class="UE">
        /// UE
        /// </summary>
        public static List<IMalNode> GetAllProjectCommentNodesOfSystem(IMalNode malSystem, IMalNode baseDataset = null)
        {
            var datasetsNode = GetDatasetsNodeOfSystem(malSystem);

            if (datasetsNode == null || !(datasetsNode.Extension is Datasets))
            {
                return new List<IMalNode>();
            }

            // Here the children are filtered to Dataset and DatasetRingbuffer nodes before the
            // loop, not inside a per-dataset call.
            var datasets = datasetsNode.ChildMalNodeList.Where(x => x.Extension is Dataset || x.Extension is DatasetRingbuffer);

            // Project-settings nodes directly under the system come first and are kept even when
            // baseDataset narrows the dataset loop; malSystem cannot be null here, because a
            // Datasets node was found in it.
            var commentNodes = malSystem.ChildMalNodeList.Where(x => x.TypeName == "DatasetProjectSettings").ToList();

            foreach (var dataset in datasets)
            {
                if (baseDataset != null && baseDataset != dataset)
                {
                    continue;
                }
                // Only direct children of each dataset are checked, after the system-level nodes.
                commentNodes.AddRange(dataset.ChildMalNodeList.Where(x => x.TypeName == "DatasetProjectSettings"));
            }

            return commentNodes;
        }

        /// <summary class="UE">
        /// UE
        /// </summary>
        public static void DoExportDatasets(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            // An empty or null list, or one with no dataset nodes, writes nothing, not even the
            // enclosing tags.
            if (nodes == null || nodes.Count == 0)
            {
                return;
            }

            // Nodes are picked by type name, and all Dataset nodes are written before all
            // DatasetRingbuffer nodes whatever their list order: [R1, D1, R2] is written as D1,
            // R1, R2.
            var datasets = nodes.Where(x => x.TypeName == "Dataset").ToList();
            var datasetsRingbuffer = nodes.Where(x => x.TypeName == "DatasetRingbuffer").ToList();

            if (datasets.Count == 0 && datasetsRingbuffer.Count == 0)
            {
                return;
            }

            iw.WriteOpenTag("datasets");

            foreach (var dataset in datasets)
            {
                // The full node list is passed on, not only the dataset.
                Dataset.DoExport(iw, dataset, nodes);
            }

            foreach (var datasetRingbuffer in datasetsRingbuffer)
            {
                DatasetRingbuffer.DoExport(iw, datasetRingbuffer, nodes);
            }

            iw.WriteCloseTag("datasets");
        }

        /// <summary class="UE">
        /// UE
        /// </summary>
        public static void DoExportDatasetExtensions(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            if (nodes == null || nodes.Count == 0)
            {
                return;
            }

            // The system is taken from the first node only, so all nodes are expected to belong to
            // that system.
            var system = nodes[0].MalSystem;

            // Systems whose extension is not a Logger get no extension block.
            if (!(system.Extension is Logger))
            {
                return;
            }

            var datasetsNode = system.ChildMalNodeList.Find(x => x.Extension is Datasets);

            if (datasetsNode == null)
            {
                return;
            }

            // A Dataset child qualifies when it is not itself in the list, its CanExport returns
            // true and some listed node has it as its "Dataset" ancestor. For example, a listed
            // channel under D1, with D1 not listed, makes D1 an extension, while a listed D1 is
            // handled by DoExportDatasets instead. The cast requires each Dataset child's
            // extension to be a LoggerObject.
            var datasets = datasetsNode.ChildMalNodeList.Where(
                datasetsChild => datasetsChild.TypeName == "Dataset" && !nodes.Contains(datasetsChild)
                && ((LoggerObject)datasetsChild.Extension).CanExport() && nodes.Any(x => x.GetAncestorOfType("Dataset") == datasetsChild))
                .ToList();

            // The same rules apply, matched by the "DatasetRingbuffer" type name and ancestor
            // type.
            var datasetsRingbuffer = datasetsNode.ChildMalNodeList.Where(
                datasetsChild => datasetsChild.TypeName == "DatasetRingbuffer" && !nodes.Contains(datasetsChild)
                && ((LoggerObject)datasetsChild.Extension).CanExport() && nodes.Any(x => x.GetAncestorOfType("DatasetRingbuffer") == datasetsChild))
                .ToList();

            if (datasets.Count == 0 && datasetsRingbuffer.Count == 0)
            {
                return;
            }

            // The tag is opened only after at least one qualifying dataset is found, so an empty
            // block is never written.
            iw.WriteOpenTag("dataset_extensions");

            foreach (var dataset in datasets)
            {
                Dataset.DoExportDatasetExtension(iw, dataset, nodes);
            }

            foreach (var datasetRingbuffer in datasetsRingbuffer)
            {
                DatasetRingbuffer.DoExportDatasetExtension(iw, datasetRingbuffer, nodes);
            }

            iw.WriteCloseTag("dataset_extensions");
        }

        #endregion
    }
}
