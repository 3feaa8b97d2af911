/*
 * Keeps a data-transfer target node in step with its siblings and with newer configuration
 * layouts, reading and writing all settings as parameters on its MalNode. On user creation the
 * target gets a priority from the visible target count; on deletion it is moved to the end of the
 * parent list before the siblings' priorities are reassigned. After a project loads,
 * PatchAfterLoad moves older per-target dataset data into a TargetDatasetGroup child, may add a
 * TargetFileServerGroup, and turns the old single dataset selection into separate endless and
 * non-endless selections. Export writes these values to a DatalogConfigurationWriter, taking the
 * selections from the dataset group.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Visual.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using CALVETIX.IPEmotion.Model;

using CALVETIX.Common;
using CALVETIX.Visual.Dialogs;
using CALVETIX.IPEmotion.Acquisition.GUI.DataStorage;



using CALVETIX.Shared.Base.ErrorHandling;
using CALVETIX.Shared.Types;
using EldeLio.Configuration.HelperClasses;

namespace EldeLio
{
    /// <summary>
    /// The base class for all tagets.
    /// </summary>
    public class Target : LoggerObjectWithDeleteProtection, IPatchAfterLoad
    {


        /// <summary>
        /// Initializes all settings after creation
        /// </summary>
        public override void InitAfterUserCreate()
        {

            // set the priority to the number of visible targets plus one
            MalNode.WriteParameterValue("priority", MalNode.ParentMalNode.ChildMalNodeList.Where(x => x.Visible == true).Count() + 1);

            base.InitAfterUserCreate();

            // Children are initialised only after the priority is written and the base
            // initialisation has run.
            InitAfterUserCreateForChildren();
        }

        /// <summary>
        /// Performs cleanup before user deletion
        /// </summary>
        [ExcludeFromCodeCoverage]
        public override void CleanupBeforeUserDelete()
        {
            // The move to the last index happens after the base cleanup and before the
            // renumbering, so the sibling priorities are reassigned with the deleted target at the
            // end of the list.
            base.CleanupBeforeUserDelete();

            // Relocation of the deleted target to the last position of the list
            MalNode.ParentMalNode.MoveComponent(MalNode, MalNode.ParentMalNode.ChildMalNodeList.Count - 1);

            Helper.SetPriorityForChildren(MalNode.ParentMalNode);
        }

        /// <summary>
        /// Patches after loading
        /// </summary>
        /// <param name="major"></param>
        /// <param name="minor"></param>
        /// <param name="revision"></param>
        public void PatchAfterLoad(int major, int minor, int revision)
        {
            // Patching of transfer datasets
            IMalNode datasetGroup = null;
            // Older layouts kept dataset links as direct children with this type id. If there are
            // none, datasetGroup stays null, so the snapshot and selection move further down is
            // skipped as well.
            List<IMalNode> oldDatasetLinks = MalNode.ChildMalNodeList.Where(x => x.TypeId == "31434145-0022-0034-3143-414520202020").ToList();

            if (oldDatasetLinks.Count > 0)
            {
                // An existing group is reused; otherwise one is added. The null check covers
                // AddComponent returning no node, in which case the old links stay in place.
                datasetGroup = MalNode.ChildMalNodeList.Find(x => x.TypeName == "TargetDatasetGroup") ?? MalNode.AddComponent("TargetDatasetGroup");
                if (datasetGroup != null)
                {
                    // The new group takes the target's visibility.
                    datasetGroup.Visible = MalNode.Visible;
                    foreach (IMalNode oldDatasetLink in oldDatasetLinks)
                    {
                        // Links are matched by name, so two old links with the same name end in
                        // one new link, and the later one's transmit value is kept.
                        IMalNode datasetLink = datasetGroup.ChildMalNodeList.Find(x => x.Name == oldDatasetLink.Name);
                        if (datasetLink == null)
                        {
                            datasetLink = datasetGroup.AddComponent("TargetDatasetLink");
                            datasetLink.Name = oldDatasetLink.Name;
                        }
                        // Transmit is copied only when the old link stores it explicitly. A new
                        // link without it keeps its own default.
                        if (datasetLink != null && oldDatasetLink.HasParameterValue("transmit"))
                        {
                            datasetLink.WriteParameterValue("transmit", (bool)oldDatasetLink.ReadParameterValue("transmit", true));
                        }
                        // Removing children here does not disturb the loop, because
                        // oldDatasetLinks is a separate list made by ToList.
                        MalNode.RemoveComponent(oldDatasetLink);
                    }
                }

                // patching for file servers
                string[] typeNames = { "DataTransferConnectionWlan", "DataTransferConnectionLan", "DataTransferConnectionPpp" };
                // Walks three levels: system children whose extension is DataTransfer, their
                // children whose extension is Targets, and then the LAN, WLAN and PPP connection
                // nodes beneath those.
                List<IMalNode> dataTransferConnections = ((IMalNode)MalNode.MalSystem).ChildMalNodeList.Where(systemChild => systemChild.Extension is DataTransfer).SelectMany(x => x.ChildMalNodeList).Where(x => x.Extension is Targets).SelectMany(targets => targets.ChildMalNodeList).Where(target => typeNames.Contains(target.TypeName)).ToList();

                // A file server group is added only when the matching connection has a
                // FileServerNode child. "default" uses the connection flagged UseAsDefault,
                // lan/wlan/ppp use the connection whose Type equals TargetType, and any other
                // type, such as "interactive", adds nothing.
                switch (TargetType)
                {
                    case "default":
                        IMalNode defaultSavingConnection = dataTransferConnections.Find(x => x.Extension is DataTransferConnection && ((DataTransferConnection)x.Extension).UseAsDefault);
                        if (defaultSavingConnection != null && defaultSavingConnection.GetFirstChildOfType("FileServerNode", true) != null)
                        {
                            MalNode.AddComponent("TargetFileServerGroup");
                        }
                        break;
                    case "lan":
                    case "wlan":
                    case "ppp":
                        IMalNode savingConnection = dataTransferConnections.Find(x => x.Extension is DataTransferConnection && ((DataTransferConnection)x.Extension).Type == TargetType);
                        if (savingConnection != null && savingConnection.GetFirstChildOfType("FileServerNode", true) != null)
                        {
                            MalNode.AddComponent("TargetFileServerGroup");
                        }
                        break;
                    default:
                        break;
                }
            }

            // patch old 'datasetSelection'
            if (MalNode.HasParameterValue("datasetSelection"))
            {
                // The stored value is read as a byte and cast to the enum. For example, 1 gives
                // non_endless, which sets non-endless to all and endless to none. A value outside
                // 0 to 3 changes nothing, but the parameter is still removed.
                OldDatasetSelection oldDatasetSelection = (OldDatasetSelection)(byte)MalNode.GetParameter("datasetSelection");
                switch (oldDatasetSelection)
                {
                    case OldDatasetSelection.all:
                        NonEndlessDatasets = NewDatasetSelection.all;
                        EndlessDatasets = NewDatasetSelection.all;
                        // In the all, non_endless and endless cases, every dataset link below the
                        // target is set inactive. The list case leaves the links as they are and
                        // sets both selections to none.
                        foreach (TargetDatasetLink datasetLink in MalNode.GetChildListOfType("TargetDatasetLink", true).OfType<TargetDatasetLink>())
                        {
                            datasetLink.LinkActive = false;
                        }
                        break;
                    case OldDatasetSelection.non_endless:
                        NonEndlessDatasets = NewDatasetSelection.all;
                        EndlessDatasets = NewDatasetSelection.none;
                        foreach (TargetDatasetLink datasetLink in MalNode.GetChildListOfType("TargetDatasetLink", true).OfType<TargetDatasetLink>())
                        {
                            datasetLink.LinkActive = false;
                        }
                        break;
                    case OldDatasetSelection.endless:
                        NonEndlessDatasets = NewDatasetSelection.none;
                        EndlessDatasets = NewDatasetSelection.all;
                        foreach (TargetDatasetLink datasetLink in MalNode.GetChildListOfType("TargetDatasetLink", true).OfType<TargetDatasetLink>())
                        {
                            datasetLink.LinkActive = false;
                        }
                        break;
                    case OldDatasetSelection.list:
                        NonEndlessDatasets = NewDatasetSelection.none;
                        EndlessDatasets = NewDatasetSelection.none;
                        break;
                    default:
                        break;
                }
                MalNode.RemoveParameterValue("datasetSelection");
            }

            #region Non-Endless and Endless Datasets

            // patch 'endless_datasets' amd 'nonendless_datasets'
            if (datasetGroup != null)
            {
                // The selections read from the target's parameters are copied to the group first,
                // and only then are the target-level parameters removed.
                TargetDatasetGroup targetDatasetGroup = datasetGroup.Extension as TargetDatasetGroup;
                if (targetDatasetGroup != null)
                {
                    targetDatasetGroup.NonEndlessDatasets = NonEndlessDatasets;
                    targetDatasetGroup.EndlessDatasets = EndlessDatasets;
                }

                MalNode.RemoveParameterValue("nonendless_datasets");
                MalNode.RemoveParameterValue("endless_datasets");

                // move parameters for endless snapshot
                datasetGroup.SetParameter("snapshot_only_marked", MalNode.GetParameter("snapshot_only_marked"));
                // Each snapshot parameter is read from the target before it is removed there, so
                // the group receives the stored value.
                MalNode.RemoveParameterValue("snapshot_only_marked");
                datasetGroup.SetParameter("snapshot_unmark", MalNode.GetParameter("snapshot_unmark"));
                MalNode.RemoveParameterValue("snapshot_unmark");
            }
            #endregion

            // Set at the end of every run, whichever migration branches applied.
            PatchingDone = true;
        }

        /// <summary>
        /// Indicates if patching is done
        /// </summary>
        public bool PatchingDone { get; private set; }

        /// <summary>
        /// For TargetDefault and TargetInteractive the type name decides the result. Other types
        /// read the stored "TargetType" parameter, giving an empty string when it is absent. The
        /// setter writes that parameter even for those two node types, where the getter ignores it.
        /// </summary>
        public string TargetType
        {
            get
            {
                switch (MalNode.TypeName)
                {
                    case "TargetDefault":
                        return "default";
                    case "TargetInteractive":
                        return "interactive";
                    default:
                        return MalNode.ReadParameterValue("TargetType", string.Empty).ToString();
                }
            }
            set
            {
                MalNode.WriteParameterValue("TargetType", value);
            }
        }

        public bool UseForTransfer
        {
            get
            {
                // Reads false when the parameter is absent.
                return (bool)MalNode.ReadParameterValue("useForTransfer", false);
            }
            set
            {
                MalNode.WriteParameterValue("useForTransfer", value);
            }
        }

        public NewDatasetSelection NonEndlessDatasets
        {
            // The value is stored as a byte. Both getter and setter go through byte, so the stored
            // number is the enum's position, from 0 to 3.
            get { return (NewDatasetSelection)(byte)MalNode.GetParameter("nonendless_datasets"); }
            set { MalNode.SetParameter("nonendless_datasets", (byte)value); }
        }

        public NewDatasetSelection EndlessDatasets
        {
            get { return (NewDatasetSelection)(byte)MalNode.GetParameter("endless_datasets"); }
            set { MalNode.SetParameter("endless_datasets", (byte)value); }
        }

        /// <summary>
        /// The declaration order fixes the stored numbers: all is 0, configured 1, unconfigured 2,
        /// none 3. Export writes the member name instead, such as "configured".
        /// </summary>
        public enum NewDatasetSelection : int
        {
            all,
            configured,
            unconfigured,
            none
        }

        /// <summary>
        /// The numbering of the old "datasetSelection" byte: all is 0, non_endless 1, endless 2,
        /// list 3.
        /// </summary>
        public enum OldDatasetSelection : int
        {
            all,
            non_endless,
            endless,
            list
        }


        /// <inheritdoc />
        public override bool CanExport()
        {
            // A target is exported only if the base class allows it and UseForTransfer is set, so
            // with UseForTransfer false DoExport is never reached through this check.
            if (!base.CanExport())
            {
                return false;
            }
            return UseForTransfer;
        }

        /// <inheritdoc />
        public override string DoExport(DatalogConfigurationWriter iw)

        {
            iw.WriteParameter("target", TargetType, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("override", MalNode, DatalogParameterType.Bool);
             
            // The selections are written only when a dataset group with a TargetDatasetGroup
            // extension exists. The snapshot flags are added only when the endless selection is
            // not none.
            IMalNode datasetGroup = MalNode.ChildMalNodeList.Find(x => x.TypeName == "TargetDatasetGroup");
            if (datasetGroup != null)
            {
                TargetDatasetGroup targetDatasetGroup = datasetGroup.Extension as TargetDatasetGroup;
                if (targetDatasetGroup != null)
                {
                    iw.WriteParameter("nonendless_datasets", targetDatasetGroup.NonEndlessDatasets.ToString(), DatalogParameterType.StringWithoutInvComma);
                    iw.WriteParameter("endless_datasets", targetDatasetGroup.EndlessDatasets.ToString(), DatalogParameterType.StringWithoutInvComma);
                    if (targetDatasetGroup.EndlessDatasets != NewDatasetSelection.none)
                    {
                        iw.WriteParameter("snapshot_only_marked", datasetGroup, DatalogParameterType.Bool);
                        iw.WriteParameter("snapshot_unmark", datasetGroup, DatalogParameterType.Bool);
                    }
                }

            }
            // The exported priority comes from "transferPriority" and is written as 0 when that
            // parameter is absent.
            iw.WriteParameter("priority", (byte)MalNode.ReadParameterValue("transferPriority", (byte)0), DatalogParameterType.Byte);


            iw.WriteParameter("nodialog", MalNode, DatalogParameterType.InvertedBool);

            // The dataset and file server lists are written after all single-value parameters by
            // static helpers on the link classes.
            TargetDatasetLink.ExportDatasetLists(iw, MalNode);
            TargetFileServerLink.ExportFileServerLists(iw, MalNode);

            // Everything is written through the writer, so the returned text is always empty.
            return string.Empty;
        }
    }
}
