/*
 * Holds the settings of a dataset file-format node and stores them as parameters on the backing
 * MalNode. Besides the single trigger it inherits, it keeps a span trigger, follows trigger
 * renames and reports both trigger names as references. Lifecycle and notification hooks register,
 * activate, rename and remove custom links of type DatasetFileFormat. Three parameter handlers
 * keep the data file size, the maximum total size and the size multiplier in step. They share
 * _notificationLock, so a handler that sets a related parameter makes that parameter's handler
 * return at once if it is invoked. CheckConfiguration ORs the states returned by the individual
 * checks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Acquisition.MalApi.Extensions;

namespace EldeLio
{
    public class DatasetFileFormatBase : TriggerConfigWithSingleTrigger, IFileFormat, ISupportSubConfig, IFileTrigger, ITriggerConfiguration, ISingleCustomLinkSource
    {
        /// <summary>
        /// Groups formats into families. GetFileFormatClassByName maps node type names onto these
        /// families, and a component change is allowed only between two names that map to the same
        /// member.
        /// </summary>
        public enum FileFormatClass
        {
            Unknown = 0,
            Asam = 1,
            Lantavio = 2,
            Vector = 3,
            Video = 4,
            Audio = 5,
            Gpx = 6,
            Pcap = 7,
            Raw = 8,
            J1939Dm1Log = 9,
            Dlt = 10,
            Binary = 11,
            DiagnosisDefault = 12,
            DiagnosisSr = 13
        }

        /// <summary>
        /// Names a concrete format that subclasses report through Type. Members after Unknown take
        /// consecutive values, so AsamMdf42 is 19, and inserting a member earlier would shift every
        /// later value.
        /// </summary>
        public enum FileFormatType
        {
            Unknown = 0,
            AsamAtfx,
            AsamMdf40,
            AsamMdf41,
            LantavioBinary,
            LantavioAscii,
            VectorBlf,
            VectorAscii,
            VectorAsciiCompressed,
            VideoAvi,
            AudioWav,
            Gpx,
            Pcap,
            Raw,
            J1939Dm1Log,
            Dlt,
            BinaryTcp,
            DiagnosisDefault,
            DiagnosisSr,
            AsamMdf42
        }

        /// <summary>
        /// Parameter name of the span trigger. The same literal is repeated in DoExportFileTrigger
        /// and ShowSpanTriggerSelection, so all three must change together.
        /// </summary>
        private string _spantrigger = "spantrigger";

        /// <summary>
        /// Passes the inherited single trigger its identifier, its display text and the selectable
        /// option.
        /// </summary>
        public DatasetFileFormatBase() : base("snapshottrigger", Resources.SnapshotTrigger, TriggerSelectionOptions.Selectable)
        {
        }

        /// <summary>
        /// Unknown, Raw, BinaryTcp, DiagnosisDefault, DiagnosisSr and AsamMdf42 are not listed, so
        /// they fall through to default and yield false.
        /// </summary>
        private bool SupportsSubConfig
        {
            get
            {
                switch (Type)
                {
                    case FileFormatType.AsamAtfx:
                    case FileFormatType.LantavioBinary:
                    case FileFormatType.LantavioAscii:
                    case FileFormatType.VectorBlf:
                    case FileFormatType.VectorAscii:
                    case FileFormatType.VectorAsciiCompressed:
                    case FileFormatType.VideoAvi:
                    case FileFormatType.AudioWav:
                    case FileFormatType.Gpx:
                    case FileFormatType.Pcap:
                    case FileFormatType.J1939Dm1Log:
                    case FileFormatType.Dlt:
                        return true;
                    case FileFormatType.AsamMdf40:
                    case FileFormatType.AsamMdf41:
                        return true;
                    default:
                        break;
                }

                return false;
            }
        }

        public override bool CreateSubConfigSupported => SupportsSubConfig;

        /// <summary>
        /// The base returns Unknown, so a name-based change check treats a plain instance like any
        /// unlisted type name.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public virtual FileFormatClass Class => FileFormatClass.Unknown;

        /// <summary>
        /// The base returns Unknown, which makes SupportsSubConfig, and so
        /// CreateSubConfigSupported, false unless a subclass overrides this.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public virtual FileFormatType Type => FileFormatType.Unknown;

        /// <summary>
        /// A missing parameter reads as an empty string, so callers see "" rather than null when no
        /// span trigger is set.
        /// </summary>
        public string SpanTrigger
        {
            get => MalNode.ReadParameterValue(_spantrigger, string.Empty).ToString();
            set => MalNode.SetParameter(_spantrigger, value);
        }

        public void DoExportFileTrigger(DatalogConfigurationWriter iw)
        {
            iw.WriteParameter("spantrigger", MalNode, DatalogParameterType.String);
        }

        public void ShowSpanTriggerSelection(IMalNode[] nodes)
        {
            ShowTriggerSelection(nodes, "spantrigger", TriggerSelectionOptions.Selectable, null);
        }

        /// <summary>
        /// The base updates its own trigger reference first. The span trigger is renamed only on an
        /// exact ordinal match, so names that differ only in case are left alone.
        /// </summary>
        public override void TriggerOnReferenceChanged(ReferenceChangedEventArgs referenceChangedEventArgs)
        {
            base.TriggerOnReferenceChanged(referenceChangedEventArgs);

            if (String.CompareOrdinal(SpanTrigger, referenceChangedEventArgs.OldName) == 0)
            {
                SpanTrigger = referenceChangedEventArgs.NewName;
            }
        }

        /// <summary>
        /// Adds the span trigger only when it is non-empty, so an unset span trigger never appears
        /// as a reference.
        /// </summary>
        public override List<string> ReferencedTriggerNames()
        {
            List<string> ret = base.ReferencedTriggerNames();
            string spantrigger = SpanTrigger;
            if (!string.IsNullOrEmpty(spantrigger))
                ret.Add(spantrigger);
            return ret;
        }

        /// <summary>
        /// Snapshot becomes true only when the parent extension is a DatasetRingbuffer. The size
        /// handlers and checks further down depend on that flag.
        /// </summary>
        public override void InitAfterUserCreate()
        {
            ModifyName(LoggerObject.NodeSearchMode.Methods);
            InitAfterUserCreateForChildren();
            Snapshot = (MalNode.ParentExtension is DatasetRingbuffer);
            CustomLinkManager.AddLinks(MalNode, CustomLinkType.DatasetFileFormat);
        }

        /// <summary>
        /// DatasetFileFormatRaw instances skip link registration after load, although
        /// InitAfterUserCreate registers links for every instance.
        /// </summary>
        public override void InitAfterLoad()
        {
            base.InitAfterLoad();
            if (this is DatasetFileFormatRaw == false)
            {
                CustomLinkManager.AddLinks(MalNode, CustomLinkType.DatasetFileFormat);
            }
        }

        /// <summary>
        /// Removes the links before cleaning up the children.
        /// </summary>
        public override void CleanupBeforeUserDelete()
        {
            CustomLinkManager.RemoveLinks(MalNode, CustomLinkType.DatasetFileFormat);
            CleanupBeforeUserDeleteForChildren();
        }

        /// <summary>
        /// Searches the enclosing Dataset, or the DatasetRingbuffer when there is no Dataset
        /// ancestor. It excludes this node and keeps only nodes whose extension is an
        /// ISingleCustomLink.
        /// </summary>
        public List<IMalNode> GetPossibleTargetNodesForSource(IMalNode node)
        {
            return Datasets.GetAllIMethodNodesOfDataset(
                    node.GetAncestorOfType("Dataset") ?? node.GetAncestorOfType("DatasetRingbuffer"))
                .Where(x => (x != MalNode && x.Extension is ISingleCustomLink))
                .ToList();
        }

        /// <summary>
        /// The stored value is unboxed as a byte before the enum cast. Unboxing a value of another
        /// type would throw InvalidCastException.
        /// </summary>
        public Dataset.DatafileCreationTypes DatafileCreation =>
            (Dataset.DatafileCreationTypes)(byte)MalNode.GetParameter("datafilecreation");

        public bool DatafileCreationLimit => (bool)MalNode.GetParameter("datafilecreationonlimit");

        public double DataFileSize => (double)MalNode.GetParameter("datafilesize");

        public bool Snapshot
        {
            get => (bool)MalNode.ReadParameterValue("snapshot", false);
            private set => MalNode.SetParameter("snapshot", value);
        }

        public double DataFileMaxTotalSize
        {
            get => (double)MalNode.GetParameter("datafilemaxtotalsize");
            set => MalNode.SetParameter("datafilemaxtotalsize", value);
        }

        public double DataFileSizeMultiplier
        {
            get => (double)MalNode.GetParameter("datafilesizemultiplier");
            set => MalNode.SetParameter("datafilesizemultiplier", value);
        }

        public uint SnapshotNumFiles => (uint)MalNode.GetParameter("snapshotnumfiles");

        public void NotificationPropertyActive(bool newActiveState)
        {
            CustomLinkManager.ActivateLinks(MalNode, CustomLinkType.DatasetFileFormat,
                newActiveState);
        }

        /// <summary>
        /// Order of steps: signal the change from PreviousName to the new name, update the single
        /// link's value, then rename the custom links.
        /// </summary>
        public void NotificationPropertyName(string newName)
        {
            Signal.DataFileNameChanged(MalNode.MalSystem, PreviousName, newName);
            CustomLinkSingle.FindLinkUpdateValue(MalNode);
            CustomLinkManager.RenameLinks(MalNode, CustomLinkType.DatasetFileFormat);
        }

        /// <summary>
        /// Matching is exact and case-sensitive. Any name not listed, MDF4.2 names included,
        /// returns Unknown.
        /// </summary>
        private static FileFormatClass GetFileFormatClassByName(string typeName)
        {
            switch (typeName)
            {
                case "Dataset FileFormat ATFX":
                case "Dataset FileFormat MDF4.0":
                case "Dataset FileFormat MDF4.1":
                case "DatasetRingbuffer FileFormat MDF4.1":
                    return FileFormatClass.Asam;
                case "Dataset FileFormat Vector BLF":
                case "Dataset FileFormat Vector ASCII":
                case "Dataset FileFormat Vector ASCII Compressed":
                case "DatasetRingbuffer FileFormat Vector BLF":
                case "DatasetRingbuffer FileFormat Vector ASCII":
                case "DatasetRingbuffer FileFormat Vector ASCII Compressed":
                    return FileFormatClass.Vector;
                case "Dataset FileFormat PCAP":
                case "DatasetRingbuffer FileFormat PCAP":
                    return FileFormatClass.Pcap;
                case "Dataset FileFormat LANTAVIO ASCII":
                case "Dataset FileFormat LANTAVIO Binary":
                    return FileFormatClass.Lantavio;
                case "Dataset FileFormat GPX":
                    return FileFormatClass.Gpx;
                case "Dataset FileFormat WAV":
                    return FileFormatClass.Audio;
                case "Dataset FileFormat AVI":
                case "DatasetRingbuffer FileFormat AVI":
                    return FileFormatClass.Video;
                case "Dataset FileFormat Filewriter":
                    return FileFormatClass.Raw;
                case "Dataset FileFormat J1939 DM1 Log":
                    return FileFormatClass.J1939Dm1Log;
                case "Dataset FileFormat DLT":
                    return FileFormatClass.Dlt;
                default:
                    return FileFormatClass.Unknown;
            }
        }

        private static bool IsChangeable(string newTypeName, string oldTypeName)
        {
            return GetFileFormatClassByName(newTypeName) == GetFileFormatClassByName(oldTypeName);
        }

        /// <summary>
        /// For example, "Dataset FileFormat MDF4.0" to "DatasetRingbuffer FileFormat MDF4.1" maps
        /// to Asam on both sides and returns an empty string, which means accepted. "Dataset
        /// FileFormat Vector BLF" returns ComponentNotCompatible. Two unlisted names both map to
        /// Unknown and are accepted.
        /// </summary>
        public string ValidateChangeComponent(string typeName)
        {
            if (IsChangeable(typeName, MalNode.TypeName))
                return String.Empty;

            return Resources.ComponentNotCompatible;
        }

        /// <summary>
        /// A value equal to the total size passes, and only a larger one is rejected.
        /// </summary>
        public string ValidationParameterDatafilesize(double newValue)
        {
            if (newValue > DataFileMaxTotalSize)
                return Resources.ErrorDatafilesizeCannotBeLargerThanTotalStorageSize;
            return string.Empty;
        }

        private bool _notificationLock = false;

        /// <summary>
        /// Acts only in snapshot mode. With a total of 1000 and a new file size of 300, the
        /// multiplier becomes ceil(3.33) = 4. The lock makes the multiplier handler return without
        /// recomputing the total.
        /// </summary>
        public void NotificationParameterDatafilesize(double newValue)
        {
            if (!Snapshot) return;

            _notificationLock = true;
            DataFileSizeMultiplier = Math.Ceiling(DataFileMaxTotalSize / newValue);
            _notificationLock = false;
        }

        /// <summary>
        /// Rejects a total smaller than the current file size and reuses the same message as the
        /// file-size check.
        /// </summary>
        public string ValidationParameterDatafilemaxtotalsize(double newValue)
        {
            if (newValue < DataFileSize)
                return Resources.ErrorDatafilesizeCannotBeLargerThanTotalStorageSize;

            return string.Empty;
        }

        /// <summary>
        /// Unlike the file-size handler, this one runs without checking Snapshot. With a total of
        /// 2500 and a file size of 1000, the multiplier becomes ceil(2.5) = 3.
        /// </summary>
        public void NotificationParameterDatafilemaxtotalsize(double newValue)
        {
            if (_notificationLock) return;

            _notificationLock = true;
            DataFileSizeMultiplier = Math.Ceiling(newValue / DataFileSize);
            _notificationLock = false;
        }

        /// <summary>
        /// For example, a multiplier of 4 and a file size of 1000 give 4000, which is within the
        /// cap, so the total becomes 4000. A multiplier of 3 and a file size of 5e7 give 1.5e8.
        /// That exceeds the cap, so the total is set to 1.28e8 and the multiplier to ceil(2.56) =
        /// 3.
        /// </summary>
        public void NotificationParameterDatafilesizemultiplier(double newValue)
        {
            if (_notificationLock) return;
            _notificationLock = true;
            var newMaxSize = newValue * DataFileSize;
            if (newMaxSize <= 1.28e+08)
            {
                DataFileMaxTotalSize = Math.Ceiling(newMaxSize);
            }
            else
            {
                // file size overshoots Mdf4 hard limit, set to file size to maximum allowed size (hard limit) and recalulate max factor
                DataFileMaxTotalSize = 1.28e+08;
                DataFileSizeMultiplier = Math.Ceiling(DataFileMaxTotalSize / DataFileSize);
            }
            _notificationLock = false;
        }

        /// <summary>
        /// Below 10, it only adds status information. The returned state stays Ok either way.
        /// </summary>
        public ConfigurationState CheckDataFileSizeMultiplier()
        {
            if (!Snapshot)
                return ConfigurationState.Ok;

            var result = ConfigurationState.Ok;

            if (DataFileSizeMultiplier < 10)
            {
                MalNode.AddStatusInformation(Resources.InformationDataFileSizeMultiplierSmallerThanSuggested);
            }

            return result;
        }

        public ConfigurationState CheckProtectedSnapshots()
        {
            if (!Snapshot) return ConfigurationState.Ok;

            var result = ConfigurationState.Ok;

            // With a multiplier of 10, the warning is raised when more than 8 snapshot files are
            // set. ManageWarningStatus receives the flag and returns the state to merge.
            bool warningSnapshotNumFilesTooLarge = SnapshotNumFiles > (DataFileSizeMultiplier - 2);
            result |= ManageWarningStatus(LoggerObject.UniqueStatusId.WarningSnapshotNumFilesTooLarge, Resources.WarningSnapshotNumFilesTooLarge, warningSnapshotNumFilesTooLarge);

            return result;
        }

        /// <summary>
        /// The non-short-circuit | runs every check. The two trigger checks cover the inherited
        /// snapshot trigger and the span trigger.
        /// </summary>
        public override ConfigurationState CheckConfiguration()
        {
            return ConfigurationState.Ok |
                   CheckMethodNameAndAlias() |
                   CheckDataFileSizeMultiplier() |
                   CheckProtectedSnapshots() |
                   CheckTriggerConfiguration(Snapshot, false) |
                   CheckTriggerConfiguration(SpanTrigger, _spantrigger, true, false);
        }
    }
}
