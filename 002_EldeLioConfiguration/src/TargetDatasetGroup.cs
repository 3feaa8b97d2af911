using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    /// <summary>
    /// This class is extension of the Datasets subsystem. It has some unique functions
    /// which are not suitable for all datalog targets.
    /// </summary>
    public class TargetDatasetGroup : LoggerObject, IDatasetLinkContainer, ICustomLinkContainer
    {
        /// <summary>
        /// A new group has its links added here, after the base initialisation. A loaded group
        /// synchronises them in InitAfterLoad instead.
        /// </summary>
        public override void InitAfterUserCreate()
        {
            base.InitAfterUserCreate();
            AddCustomLinks();
        }

        public override void InitAfterLoad()
        {
            base.InitAfterLoad();
            SyncCustomLinks();
        }

        [ExcludeFromCodeCoverage]
        public override void CleanupBeforeUserDelete()
        {
            base.CleanupBeforeUserDelete();
        }

        /// <summary>
        /// check if a link target type is suitable for the TargetDataset link type.
        /// Only dataset or ringbuffer are allowed
        /// </summary>
        /// <param name="linkTargetNode">link target type</param>
        /// <returns>type of link</returns>
        public string GetLinkTypeName(IMalNode linkTargetNode)
        {
            // Any other extension yields an empty name, and GetLinkTypeName's callers treat an
            // empty name as not linkable.
            if ((linkTargetNode.Extension is Dataset) || (linkTargetNode.Extension is DatasetRingbuffer))
            {
                return "TargetDatasetLink";
            }

            return string.Empty;
        }

        /// <summary>
        /// this container is intended to link only datasets, no send-properties
        /// or roots or any other stuff, therefore this function selects only
        /// direct children of "Datasets" subsystem
        /// </summary>
        /// <returns>List of link target nodes</returns>
        public List<IMalNode> GetLinkTargetNodes()
        {
            // Only direct children of each Datasets subsystem are candidates, so deeper nodes are
            // never offered. Without a Datasets subsystem the list is empty.
            return ((IMalNode)MalNode.MalSystem).ChildMalNodeList.Where(x => x.Extension is Datasets).SelectMany(datasets => datasets.ChildMalNodeList).Where(x => !string.IsNullOrEmpty(GetLinkTypeName(x))).ToList();
        }

        /// <summary>
        /// function to initialize custom link if user has created a new link
        /// </summary>
        /// <param name="linkTargetNode">target node to link</param>
        /// <param name="linkNode">happy new link</param>
        public void InitCustomLinkData(IMalNode linkTargetNode, IMalNode linkNode)
        {
            // The new link takes the group's current visibility, so links of a hidden group start
            // hidden.
            linkNode.Visible = MalNode.Visible;
        }

        /// <summary>
        /// function to define where to put new custom link node in subsytem list
        /// no matter what we return, index will always be set to default because the
        /// new link is not added at user creation but will be instanciated later
        /// </summary>
        /// <param name="linkTargetNode">link target node</param>
        /// <param name="linkNode">link node</param>
        /// <returns>less than 0 to add link to end of list</returns>
        public int GetCustomLinkIndex(IMalNode linkTargetNode, IMalNode linkNode)
        {
            return -1;
        }

        /// <summary>
        /// nothing to do here
        /// </summary>
        /// <param name="linkNode">link node</param>
        /// <returns>empty string, because this is not a custom link subsystem which is linked to a target</returns>
        public string GetCustomLinkTargetTypeNameParameter(IMalNode linkNode)
        {
            return string.Empty;
        }

        /// <summary>
        /// check state of links and set warning if required
        /// </summary>
        /// <returns>state</returns>
        public ConfigurationState CheckStateOfCustomLinks()
        {
            ConfigurationState state = ConfigurationState.Ok;
            // Warns when a link node is inactive while its link is still marked active. Every
            // child must carry a CustomLink extension, or the cast throws.
            bool transmittedTargetInactive = MalNode.ChildMalNodeList.Any(link => (!link.Active) && ((CustomLink)link.Extension).LinkActive);

            // The returned flags are OR-ed into the state rather than replacing it.
            state |= ManageWarningStatus(UniqueStatusId.WarningTransmittedDatasetInactive, EldeLio.Configuration.Properties.Resources.WarningTransmittedDatasetInactive, transmittedTargetInactive);
            return state;
        }

        /// <summary>
        /// helper parameter for datasets
        /// </summary>
        /// <returns>configured dataset selection</returns>
        public Target.NewDatasetSelection NonEndlessDatasets
        {
            get
            {
                // Encoding read here: datasetConfigured 1 includes the configured datasets, and
                // any other value leaves them out. datasetUnconfigured adds the unconfigured ones.
                // Example: 1 and true give all, 0 and true give unconfigured. Both parameters must
                // hold an int and a bool, or the unboxing casts throw.
                int configured = (int)MalNode.GetParameter("datasetConfigured");
                bool unconfigured = (bool)MalNode.GetParameter("datasetUnconfigured");
                if (configured == 1) // all
                {
                    if (unconfigured)
                    {
                        return Target.NewDatasetSelection.all;
                    }
                    return Target.NewDatasetSelection.configured;
                }
                else // = 0 or 2 -> none
                {
                    if (unconfigured)
                    {
                        return Target.NewDatasetSelection.unconfigured;
                    }
                    return Target.NewDatasetSelection.none;
                }
            }
            set
            {
                // Both parameters are always written together, so no half of an earlier selection
                // remains. A value outside the four cases writes nothing.
                switch (value)
                {
                    case Target.NewDatasetSelection.all:
                        MalNode.SetParameter("datasetConfigured", 1);
                        MalNode.SetParameter("datasetUnconfigured", true);
                        break;
                    case Target.NewDatasetSelection.configured:
                        MalNode.SetParameter("datasetConfigured", 2);
                        MalNode.SetParameter("datasetUnconfigured", false);
                        break;
                    case Target.NewDatasetSelection.unconfigured:
                        MalNode.SetParameter("datasetConfigured", 0);
                        MalNode.SetParameter("datasetUnconfigured", true);
                        break;
                    case Target.NewDatasetSelection.none:
                        MalNode.SetParameter("datasetConfigured", 0);
                        MalNode.SetParameter("datasetUnconfigured", false);
                        break;
                }
            }
        }

        /// <summary>
        /// helper parameter for ringbuffer
        /// </summary>
        /// <returns>configured ringbuffer selection</returns>
        public Target.NewDatasetSelection EndlessDatasets
        {
            get
            {
                // Same encoding as NonEndlessDatasets, read from the ringbuffer parameters.
                int configured = (int)MalNode.GetParameter("ringbufferConfigured");
                bool unconfigured = (bool)MalNode.GetParameter("ringbufferUnconfigured");
                if (configured == 1) // all
                {
                    if (unconfigured)
                    {
                        return Target.NewDatasetSelection.all;
                    }
                    return Target.NewDatasetSelection.configured;
                }
                else // = 0 or 2 -> none
                {
                    if (unconfigured)
                    {
                        return Target.NewDatasetSelection.unconfigured;
                    }
                    return Target.NewDatasetSelection.none;
                }
            }
            set
            {
                // Mirrors the NonEndlessDatasets setter on the ringbuffer parameters.
                switch (value)
                {
                    case Target.NewDatasetSelection.all:
                        MalNode.SetParameter("ringbufferConfigured", 1);
                        MalNode.SetParameter("ringbufferUnconfigured", true);
                        break;
                    case Target.NewDatasetSelection.configured:
                        MalNode.SetParameter("ringbufferConfigured", 2);
                        MalNode.SetParameter("ringbufferUnconfigured", false);
                        break;
                    case Target.NewDatasetSelection.unconfigured:
                        MalNode.SetParameter("ringbufferConfigured", 0);
                        MalNode.SetParameter("ringbufferUnconfigured", true);
                        break;
                    case Target.NewDatasetSelection.none:
                        MalNode.SetParameter("ringbufferConfigured", 0);
                        MalNode.SetParameter("ringbufferUnconfigured", false);
                        break;
                }
            }
        }

        /// <summary>
        /// check state of datasets and links
        /// </summary>
        /// <returns>configuration state</returns>
        public override ConfigurationState CheckConfiguration()
        {
            var state = ConfigurationState.Ok;
            // Further checks can be OR-ed in the same way. Only the link warning contributes here.
            state |= CheckStateOfCustomLinks();
            return state;
        }
    }
}
