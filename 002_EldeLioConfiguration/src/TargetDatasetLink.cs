/*
 * Links a target's dataset group to a dataset or ring buffer, and its "transmit" parameter serves
 * as the active flag. The static export writes the names of the exportable links into one
 * dataset_list element.
 */
using System.Collections.Generic;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class TargetDatasetLink : CustomLink
    {
        protected override string ParameterNameLinkActive => "transmit";

        public override void SyncParameters()
        {
        }

        public override bool LinkActive
        {
            // A missing "transmit" parameter reads as true, so the link counts as active.
            get => (bool)MalNode.ReadParameterValue(ParameterNameLinkActive, true);

            set => MalNode.SetParameter(ParameterNameLinkActive, value);
        }

        public static void ExportDatasetLists(DatalogConfigurationWriter iw, IMalNode targetNode)
        {
            IMalNode linkContainer = targetNode.ChildMalNodeList.Find(x => x.TypeName == "TargetDatasetGroup");
            // Nothing is written when the target has no group or the group's extension is another
            // type.
            if ((linkContainer == null) || !(linkContainer.Extension is TargetDatasetGroup))
            {
                return;
            }

            List<TargetDatasetLink> links = linkContainer.ChildMalNodeList.Select(x => x.Extension as TargetDatasetLink).Where(link => (link != null) && link.CanExport()).ToList();
            // With no exportable links, no empty dataset_list element is written.
            if (links.Count <= 0)
            {
                // no datasets configured
                return;
            }

            // Two passes place plain datasets before ring buffers whatever the child order, and
            // links to any other extension type are dropped. For example, children [ringbuffer R,
            // dataset D] export as D then R.
            var datasets = new List<TargetDatasetLink>();
            datasets.AddRange(links.Where(x => x.LinkTargetNode.Extension is Dataset).ToList());
            datasets.AddRange(links.Where(x => x.LinkTargetNode.Extension is DatasetRingbuffer).ToList());
            if (datasets.Count > 0)
            {
                iw.WriteOpenTag("dataset_list");
                foreach (TargetDatasetLink dataset in datasets)
                {
                    iw.WriteOpenTag("dataset");
                    // The name is the dataset node's own name with its parameter placeholders
                    // resolved against that node.
                    iw.WriteParameter("name", DatasetProjectSettings.ReplaceParameterPlaceholders(dataset.LinkTargetNode, dataset.LinkTargetNode.Name), DatalogParameterType.String);
                    iw.WriteCloseTag("dataset");
                }
                iw.WriteCloseTag("dataset_list");
            }
        }
    }
}
