/*
 * Sets up the run-state channels of a logger node and keeps their dataset reference in step with
 * the datasets in the system. On user creation, dataset-size nodes get ModifyName, and selected
 * channel types get a nominal verbal table chosen by the node's type name. SubType turns that same
 * type name into a short key. The dataset reference may hold a dataset's name or its alias, and
 * the two notification handlers convert between them according to UseAlias, adding status
 * information as they go. CheckConfiguration ORs the base result with the dataset-size warnings.
 */
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Types;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace EldeLio
{
    public class RunStateSignal : InternalSignal
    {
        public override void InitAfterUserCreate()
        {
            // ModifyName with Local search mode runs only for dataset-size nodes, before the
            // verbal tables and the base initialisation.
            string typeName = MalNode.TypeName;
            if ("RunStateSignalDatasetSize" == typeName)
            {
                ModifyName(LoggerObject.NodeSearchMode.Local);
            }

            // Each case casts MalNode to IMalChannel, so a node of one of these type names that is
            // not a channel throws InvalidCastException. Type names with no case here, such as the
            // dataset-size and delay signals, get no verbal table.
            switch (MalNode.TypeName)
            {
                case "RunStateSignalMaster":
                    {
                        IMalChannel n = (IMalChannel)MalNode;
                        n.TransformationMode = TransformationMode.Nominal;
                        // Both numeric arguments are equal in every point, so each text labels
                        // exactly one raw value, e.g. 0 shows as Off and 1 as On.
                        n.AddVerbalTablePoint(0, 0, Resources.VTabOff);
                        n.AddVerbalTablePoint(1, 1, Resources.VTabOn);
                        break;
                    }

                // Wake mode starts at 1, so a raw value of 0 has no text.
                case "RunStateSignalWakeMode":
                    {
                        IMalChannel n = (IMalChannel)MalNode;
                        n.TransformationMode = TransformationMode.Nominal;
                        n.AddVerbalTablePoint(1, 1, Resources.VTabPowerswitch);
                        n.AddVerbalTablePoint(2, 2, Resources.VTabKl15);
                        n.AddVerbalTablePoint(3, 3, Resources.VTabWoX);
                        break;
                    }

                case "RunStateSignalPowerSwitch":
                    {
                        IMalChannel n = (IMalChannel)MalNode;
                        n.TransformationMode = TransformationMode.Nominal;
                        n.AddVerbalTablePoint(0, 0, Resources.VTabOff);
                        n.AddVerbalTablePoint(1, 1, Resources.VTabOn);
                        break;
                    }

                case "RunStateSignalExtTrigger":
                    {
                        IMalChannel n = (IMalChannel)MalNode;
                        n.TransformationMode = TransformationMode.Nominal;
                        n.AddVerbalTablePoint(0, 0, Resources.VTabOff);
                        n.AddVerbalTablePoint(1, 1, Resources.VTabOn);
                        break;
                    }

                // Bus wake labels its two values with False/True texts instead of Off/On.
                case "RunStateSignalBusWake":
                    {
                        IMalChannel n = (IMalChannel)MalNode;
                        n.TransformationMode = TransformationMode.Nominal;
                        n.AddVerbalTablePoint(0, 0, Resources.VTabFalse);
                        n.AddVerbalTablePoint(1, 1, Resources.VTabTrue);
                        break;
                    }

                case "RunStateSignalError":
                    {
                        IMalChannel n = (IMalChannel)MalNode;
                        n.TransformationMode = TransformationMode.Nominal;
                        n.AddVerbalTablePoint(0, 0, Resources.VTabNoError);
                        n.AddVerbalTablePoint(1, 1, Resources.VTabError);
                        break;
                    }

                case "RunStateSignalErrorBusChannelMissing":
                    {
                        IMalChannel n = (IMalChannel)MalNode;
                        n.TransformationMode = TransformationMode.Nominal;
                        n.AddVerbalTablePoint(0, 0, Resources.VTabNoError);
                        n.AddVerbalTablePoint(1, 1, Resources.VTabError);
                        break;
                    }

                // Unlike the other error channels, which are two-state, this one labels four codes
                // from 0 to 3, with 0 meaning no error.
                case "RunStateSignalErrorBusIface":
                    {
                        IMalChannel n = (IMalChannel)MalNode;
                        n.TransformationMode = TransformationMode.Nominal;
                        n.AddVerbalTablePoint(0, 0, Resources.VTabNoError);
                        n.AddVerbalTablePoint(1, 1, Resources.VTabInterfaceMissing);
                        n.AddVerbalTablePoint(2, 2, Resources.VTabInterfaceCrcError);
                        n.AddVerbalTablePoint(3, 3, Resources.VTabInterfaceInternalError);
                        break;
                    }

                case "RunStateSignalErrorBusIfaceMissing":
                    {
                        IMalChannel n = (IMalChannel)MalNode;
                        n.TransformationMode = TransformationMode.Nominal;
                        n.AddVerbalTablePoint(0, 0, Resources.VTabNoError);
                        n.AddVerbalTablePoint(1, 1, Resources.VTabError);
                        break;
                    }

                case "RunStateSignalErrorPersistenceFile":
                    {
                        IMalChannel n = (IMalChannel)MalNode;
                        n.TransformationMode = TransformationMode.Nominal;
                        n.AddVerbalTablePoint(0, 0, Resources.VTabNoError);
                        n.AddVerbalTablePoint(1, 1, Resources.VTabError);
                        break;
                    }
            }

            // The base initialisation runs last, after the name and the verbal table have been
            // set.
            base.InitAfterUserCreate();
        }

        protected override string Type
        {
            get
            {
                return "runstate";
            }
        }

        protected override string SubType
        {
            get
            {
                // Matching is exact and case-sensitive; a type name that is not listed falls
                // through to string.Empty.
                switch (MalNode.TypeName)
                {
                    case "RunStateSignalBusWake":
                        return "buswake";

                    case "RunStateSignalDatasetSize":
                        return "dataset_size";

                    case "RunStateSignalDatasetSizeExt":
                        return "ext_dataset_size";

                    case "RunStateSignalError":
                        return "error";

                    case "RunStateSignalErrorBusChannelMissing":
                        return "error_buschannel_missing";

                    case "RunStateSignalErrorBusIface":
                        return "error_businterface";

                    case "RunStateSignalErrorBusIfaceMissing":
                        return "error_businterface_missing";

                    case "RunStateSignalErrorPersistenceFile":
                        return "error_persistencefile";

                    case "RunStateSignalExtTrigger":
                        return "exttrigger";

                    case "RunStateSignalMaster":
                        return "master";

                    case "RunStateSignalMeasTimeDelay":
                        return "meastimedelay";

                    case "RunStateSignalMeasInputDelay":
                        return "measinputdelay";

                    case "RunStateSignalMeasInputDelaySource":
                        return "measinputdelaysource";

                    case "RunStateSignalMeasProcessingDelay":
                        return "measprocessingdelay";

                    case "RunStateSignalPowerSwitch":
                        return "powerswitch";

                    case "RunStateSignalWakeMode":
                        return "wakemode";

                    case "RunstateSignalDiskFileIoDelay":
                        return "datafileiodelay";
                }

                return string.Empty;
            }
        }

        protected override bool SupportsUpdateRate()
        {
            return true;
        }

        public bool UseAlias
        {
            get
            {
                // This is an unboxing cast, so it throws if the parameter is missing or does not
                // hold a bool.
                return (bool)MalNode.GetParameter("useAlias");
            }

            set
            {
                MalNode.SetParameter("useAlias", value);
            }
        }

        public string DatasetReference
        {
            get
            {
                // Calls ToString on the stored value, so a null parameter value throws
                // NullReferenceException.
                return MalNode.GetParameter("datasetReference").ToString();
            }

            set
            {
                MalNode.WriteParameterValue("datasetReference", value);
            }
        }

        [ExcludeFromCodeCoverage]
        public IMalNode ShowReferenceDatasetSelection(IMalNode[] nodes)
        {
            // Collects Dataset nodes that sit directly under a child of the system whose extension
            // is Datasets, flattened into one list for the dialog.
            var dsetNodeSingleList = MalNode.MalSystem.ChildMalNodeList
                                .Where(node => node.Extension is Datasets)
                                .SelectMany(datasets => datasets.ChildMalNodeList)
                                .Where(node => node.Extension is Dataset).ToList();

            // The dialog works on the nodes passed in and the datasetReference parameter; whatever
            // it returns is passed straight back to the caller.
            return ShowSelectionDialog(nodes, "datasetReference", dsetNodeSingleList, Resources.DialogTitle_Dataset);
        }

        /// <summary>
        /// Does nothing while UseAlias is false, so a reference chosen then stays a plain dataset
        /// name.
        /// </summary>
        public void NotificationParameterDatasetReference(string newValue)
        {
            if (UseAlias)
            {
                // The new value is looked up by dataset name only. An alias typed in directly
                // finds no node and raises the not-found warning.
                IMalNode dsetNode = MalNode.MalSystem.GetChildListOfType("Dataset", true).Find(x => x.Name == newValue);

                if (dsetNode == null)
                {
                    // The message is formatted with the stored DatasetReference, not with
                    // newValue.
                    MalNode.AddStatusInformation(string.Format(Resources.WarningDatasetReferenceNotFound, DatasetReference));
                }
                else
                {
                    // A dataset without an alias keeps its name as the reference, and only an
                    // informational status is added.
                    if (string.IsNullOrEmpty(((Dataset)dsetNode.Extension).DatasetAlias))
                    {
                        MalNode.AddStatusInformation(string.Format(Resources.InformationDatasetAliasNotSet, newValue));
                        return;
                    }

                    // Example: picking dataset "D1" whose alias is "A1" rewrites the reference to
                    // "A1" and reports the change.
                    DatasetReference = ((Dataset)dsetNode.Extension).DatasetAlias;

                    MalNode.AddStatusInformation(Resources.InformationDatasetReferenceChangedToAlias);
                }
            }
        }

        /// <summary>
        /// Converts the existing reference whenever UseAlias flips: to the alias when it turns on,
        /// back to the name when it turns off. An empty reference leaves nothing to convert.
        /// </summary>
        public void NotificationParameterUseAlias(bool newValue)
        {
            if (string.IsNullOrEmpty(DatasetReference))
            {
                return;
            }

            // Every branch below casts each Extension to Dataset, so a node of this list with
            // another extension type throws.
            var datasets = MalNode.MalSystem.GetChildListOfType("Dataset", true);

            if (newValue)
            {
                var tmpDsetNode = datasets.Find(x => x.Name == DatasetReference);

                if (tmpDsetNode == null)
                {
                    // A reference that is not a name but already matches some alias is left as it
                    // is with no warning. Only a value that matches neither triggers the warning.
                    if (datasets.All(x => ((Dataset)x.Extension).DatasetAlias != DatasetReference))
                    {
                        MalNode.AddStatusInformation(string.Format(Resources.WarningDatasetReferenceNotFound, DatasetReference));
                    }
                    return;
                }

                // Found by name and an alias exists: the name is swapped for the alias, e.g. "D1"
                // becomes "A1".
                if (!string.IsNullOrEmpty(((Dataset)tmpDsetNode.Extension).DatasetAlias))
                {
                    DatasetReference = ((Dataset)tmpDsetNode.Extension).DatasetAlias;
                    MalNode.AddStatusInformation(Resources.InformationDatasetReferenceChangedToAlias);
                    return;
                }

                // Found by name but the alias is empty, so the reference stays the name and only
                // information is added.
                MalNode.AddStatusInformation(string.Format(Resources.InformationDatasetAliasNotSet, DatasetReference));
                return;
            }

            // UseAlias was turned off, so the lookup goes the other way: the reference is searched
            // for among the aliases.
            var tmpDsetNode1 = datasets.Find(x =>
                ((Dataset)x.Extension).DatasetAlias == DatasetReference);

            if (tmpDsetNode1 == null)
            {
                // A reference that is already a dataset name is valid as it stands, so the warning
                // is raised only when it matches no name either.
                if (datasets.All(x => x.Name != DatasetReference))
                {
                    MalNode.AddStatusInformation(string.Format(Resources.WarningDatasetReferenceNotFound, DatasetReference));
                }

                return;
            }

            // Example: reference "A1" belonging to dataset "D1" becomes "D1" again.
            DatasetReference = tmpDsetNode1.Name;
            MalNode.AddStatusInformation(Resources.InformationDatasetReferenceChangedToName);
        }

        /// <summary>
        /// Checks only nodes of type RunStateSignalDatasetSize; every other type returns Ok. Each
        /// check passes its condition to ManageWarningStatus, and the states are ORed into one
        /// result.
        /// </summary>
        public ConfigurationState CheckDatasetSize()
        {
            ConfigurationState state = ConfigurationState.Ok;

            //check whether the channel is a dataset size signal
            if (MalNode.TypeName == "RunStateSignalDatasetSize")
            {
                //check whether the reference is set at all
                bool referenceEmpty = string.IsNullOrEmpty(DatasetReference);
                state |= ManageWarningStatus(LoggerObject.UniqueStatusId.WarningDatasetReferenceIsEmpty, Resources.WarningDatasetReferenceIsEmpty, referenceEmpty);

                //check whether the referenced dataset exists
                var datasets = MalNode.MalSystem.GetChildListOfType("Dataset", true);

                // An empty reference counts as not not-found, so it raises only the empty warning
                // and never both. The lookup compares names or aliases according to UseAlias.
                bool referenceNotFound = !referenceEmpty &&
                    ((!UseAlias && datasets.All(x => x.Name != DatasetReference)) ||
                    (UseAlias && datasets.All(x => ((Dataset)x.Extension).DatasetAlias != DatasetReference)));

                state |= ManageWarningStatus(LoggerObject.UniqueStatusId.WarningDatasetReferenceNotFound, string.Format(Resources.WarningDatasetReferenceNotFound, DatasetReference), referenceNotFound);

                //check whether the referenced dataset is active
                bool datasetInactive = !referenceEmpty && !referenceNotFound && !datasets.Any(x => (UseAlias ? ((Dataset)x.Extension).DatasetAlias : x.Name) == DatasetReference && x.Active);

                // This warning goes through the node's LoggerObject extension rather than the
                // inherited ManageWarningStatus used by the two checks above.
                state |= ((LoggerObject)MalNode.Extension).ManageWarningStatus(LoggerObject.UniqueStatusId.WarningPersistenceDatasetInactive, Resources.WarningPersistenceDatasetInactive, datasetInactive);
            }

            return state;
        }

        public override ConfigurationState CheckConfiguration()
        {
            // Both the base check and the dataset-size check run on every call, and their states
            // are combined with bitwise OR.
            return ConfigurationState.Ok | base.CheckConfiguration() | CheckDatasetSize();
        }
    }
}
