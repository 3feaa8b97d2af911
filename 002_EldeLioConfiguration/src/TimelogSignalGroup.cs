/*
 * Exports a timelog's signal group to datalog.cfg. The storage mode and rate are node parameters.
 * In fixed mode, a change of the group rate is copied to every child channel link. On export, the
 * channel links are split into group blocks by sample type and rate, and the writing of each link
 * is left to TimelogSignalGroupChannelLink.DoExport. The two link classes at the end each write a
 * trigger block that holds only their node name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    /// <summary>
    /// Group of signals recorded by a timelog: the channel links below it are written in groups of one sample type
    /// and, for periodic sampling, one sample rate.
    /// </summary>
    public class TimelogSignalGroup : LoggerObject, ISupportSubConfig
    {
        public enum TimelogSampleType : byte
        {
            periodic,
            on_update,
            on_receive
        }

        public enum TimelogStorageMode : byte
        {
            Fixed,
            Individual,
            OnUpdate,
            FromChannel,
            OnReceive
        }

        public override void InitAfterUserCreate()
        {
            ModifyName(NodeSearchMode.Local);
        }

        public TimelogStorageMode StorageMode
        {
            // The parameter is stored as an int, so it is unboxed as int first and then narrowed
            // through byte to the enum; the setter stores the reverse.
            get { return (TimelogStorageMode)(byte)(int)MalNode.GetParameter("StorageMode"); }
            set { MalNode.SetParameter("StorageMode", (int)(byte)value); }
        }

        public double StorageRate
        {
            get { return (double)MalNode.GetParameter("StorageRate"); }
            set { MalNode.SetParameter("StorageRate", value); }
        }

        /// <summary>
        /// In fixed mode all signals of the group are stored at the group's rate.
        /// </summary>
        public void NotificationParameterStorageRate(double newValue)
        {
            if (StorageMode != TimelogStorageMode.Fixed)
            {
                return;
            }
            foreach (var link in MalNode.ChildExtensionList.OfType<TimelogSignalGroupChannelLink>())
            {
                // Rounded to three decimals, so a new value of 0.12345 is stored on each link as
                // 0.123.
                link.StorageRate = Math.Round(newValue, 3);
            }
        }

        public string DoExport(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            if (nodes == null || nodes.Count == 0 || !CanExport())
            {
                return string.Empty;
            }

            // Only direct child links that are also in the given list are written, so an export of
            // a sub-configuration keeps just its own nodes.
            var links = MalNode.ChildMalNodeList.Where(x => nodes.Contains(x) && x.Extension is TimelogSignalGroupChannelLink).ToList();
            // In fixed mode, or below an ATFX file format, everything goes into one periodic group
            // at the group's own rate with a shared sample rate.
            if (StorageMode == TimelogStorageMode.Fixed || GetAncestorWithExtensionType(typeof(DatasetFileFormatAtfx)) != null)
            {
                DoExportGroup(iw, MalNode.Name, StorageRate, true, TimelogSampleType.periodic, links);
                return string.Empty;
            }

            var linkExtensions = links.Select(x => (TimelogSignalGroupChannelLink)x.Extension).ToList();
            // Writes one group per distinct periodic link rate. For a group "G" with links at 10,
            // 10 and 100, this gives "G 10Hz" and "G 100Hz". The invariant culture keeps 0.5 as "G
            // 0.5Hz" whatever the local decimal separator is.
            foreach (var rate in linkExtensions.Where(x => x.SampleType == TimelogSampleType.periodic).Select(x => x.StorageRate).Distinct())
            {
                DoExportGroup(iw, string.Format("{0} {1}Hz", MalNode.Name, rate.ToString(CultureInfo.InvariantCulture)), rate, false, TimelogSampleType.periodic, links);
            }
            // Writes one group per distinct non-periodic sample type, named after the enum member
            // (for example "G on_update"), with rate 0 because no samplerate is written for these.
            foreach (var sampleType in linkExtensions.Where(x => x.SampleType != TimelogSampleType.periodic).Select(x => x.SampleType).Distinct())
            {
                DoExportGroup(iw, MalNode.Name + " " + sampleType, 0, false, sampleType, links);
            }
            return string.Empty;
        }

        private void DoExportGroup(DatalogConfigurationWriter iw, string groupName, double storageRate, bool sharedSampleRate, TimelogSampleType sampleType, List<IMalNode> links)
        {
            // Below an ATFX file format no group tags are written, and the links are written
            // directly into the surrounding section.
            var inGroup = GetAncestorWithExtensionType(typeof(DatasetFileFormatAtfx)) == null;
            if (inGroup)
            {
                iw.WriteOpenTag("group");
                iw.WriteParameter("name", groupName, DatalogParameterType.String);
                iw.WriteParameter("sampletype", sampleType.ToString(), DatalogParameterType.StringWithoutInvComma);
                if (sampleType == TimelogSampleType.periodic)
                {
                    iw.WriteParameter("samplerate", storageRate, DatalogParameterType.Double);
                }
            }

            TimelogSignalGroupChannelLink.DoExport(iw, storageRate, sharedSampleRate, sampleType, links);

            if (inGroup)
            {
                iw.WriteCloseTag("group");
            }
        }
    }

    /// <summary>
    /// Link of a timelog trigger group to a trigger whose events the timelog stores.
    /// </summary>
    public class TimelogTriggerGroupLink : CustomLink
    {
        protected override string ParameterNameLinkActive => "logTrigger";

        public override void SyncParameters()
        {
        }

        public TimelogSignalGroup.TimelogSampleType SampleType
        {
            // A link with no stored value reads as periodic, and its StorageRate below reads as
            // 0.01.
            get { return (TimelogSignalGroup.TimelogSampleType)(byte)MalNode.ReadParameterValue("SampleType", (byte)TimelogSignalGroup.TimelogSampleType.periodic); }
            set { MalNode.SetParameter("SampleType", (byte)value); }
        }

        public double StorageRate
        {
            get { return (double)MalNode.ReadParameterValue("StorageRate", 0.01); }
            set { MalNode.SetParameter("StorageRate", value); }
        }

        /// <summary>
        /// Takes the link settings of a link over to the link that replaces it.
        /// </summary>
        public void TransferParameters(IMalNode oldNode, IMalNode newNode)
        {
            // Both nodes must carry a TimelogTriggerGroupLink extension, otherwise the cast
            // throws.
            var oldLink = (TimelogTriggerGroupLink)oldNode.Extension;
            var newLink = (TimelogTriggerGroupLink)newNode.Extension;
            newLink.SampleType = oldLink.SampleType;
            newLink.StorageRate = oldLink.StorageRate;
            newLink.LinkActive = oldLink.LinkActive;
            // The node's own active state is copied as well as the link flag, so the replacement
            // is enabled or disabled just as the old link was.
            newNode.Active = oldNode.Active;
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
            {
                return string.Empty;
            }
            // A block holding only the trigger's name, so it refers to the trigger by name.
            iw.WriteOpenTag("trigger");
            iw.WriteParameter("name", MalNode.Name, DatalogParameterType.String);
            iw.WriteCloseTag("trigger");
            return string.Empty;
        }
    }

    /// <summary>
    /// Link of a bus trace's trigger list to a trigger whose events the trace stores.
    /// </summary>
    public class BusTraceTrigger : CustomLink
    {
        protected override string ParameterNameLinkActive => "traceTrigger";

        public override void SyncParameters()
        {
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
            {
                return string.Empty;
            }
            // Same trigger block as the timelog link, written for a bus trace's trigger list.
            iw.WriteOpenTag("trigger");
            iw.WriteParameter("name", MalNode.Name, DatalogParameterType.String);
            iw.WriteCloseTag("trigger");
            return string.Empty;
        }
    }
}
