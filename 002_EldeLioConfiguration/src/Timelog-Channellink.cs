/*
 * Keeps each timelog signal group channel link's storage rate and sample type as parameters on its
 * MAL node, and writes the links into the datalog configuration. New links take these values from
 * the parent group's storage mode and the linked channel. In fixed mode, a rate change is copied
 * to the group and to every sibling link. Export has two steps: the static DoExport picks and
 * orders the group's links for one sample type, then each chosen link wraps the inherited name
 * parameter in a signal element.
 */
namespace EldeLio
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Math = System.Math;

    using CALVETIX.IPEmotion.Acquisition.MalApi;

    /// <summary>
    /// The channel link object of a <see cref="TimelogSignalGroup"/>.
    /// </summary>
    public class TimelogSignalGroupChannelLink : ChannelLink, ISupportSubConfig
    {
        /// <summary>
        /// Gets or sets the storage rate.
        /// </summary>
        /// <value>The storage rate.</value>
        public double StorageRate
        {
            get
            {
                // An unset rate falls back to 0.01, and the stored value is unboxed directly as a
                // double.
                return (double)MalNode.ReadParameterValue("StorageRate",0.01);
            }

            set
            {
                MalNode.WriteParameterValue("StorageRate",value);
            }
        }

        /// <summary>
        /// Gets or sets the type of the sample.
        /// </summary>
        /// <value>The type of the sample.</value>
        public TimelogSignalGroup.TimelogSampleType SampleType
        {
            get
            {
                return (TimelogSignalGroup.TimelogSampleType)MalNode.GetParameter("SampleType");
            }

            set
            {
                // The sample type is stored as a byte, and the getter casts the raw parameter back
                // to the enum.
                MalNode.SetParameter("SampleType",(byte)value);
            }
        }

        /// <summary>
        /// Notification for parameter value changes
        /// </summary>
        /// <param name="newValue">New value</param>
        public void NotificationParameterStorageRate(double newValue)
        {
            var signalGroupLogger = MalNode.ParentExtension as TimelogSignalGroup;
            if (signalGroupLogger != null)
            {
                // Only fixed mode shares one rate across the group, so in any other mode nothing
                // is copied.
                if (signalGroupLogger.StorageMode != TimelogSignalGroup.TimelogStorageMode.Fixed)
                {
                    return;
                }

                // The 0.001 tolerance skips writes when the rates already match. For example, 0.01
                // against 0.0105 differs by 0.0005 and is left alone.
                if (Math.Abs(newValue - signalGroupLogger.StorageRate) >= 0.001)
                {
                    signalGroupLogger.StorageRate = newValue;
                }

                // Every other timelog link under the same parent gets the new rate too, so the
                // whole group stays on one rate.
                foreach (var otherSameTypeMalNode in MalNode.ParentMalNode.ChildMalNodeList.Where(x => x != MalNode && x.Extension is TimelogSignalGroupChannelLink))
                {
                    if (Math.Abs(newValue - ((TimelogSignalGroupChannelLink)otherSameTypeMalNode.Extension).StorageRate) >= 0.001)
                    {
                        ((TimelogSignalGroupChannelLink)otherSameTypeMalNode.Extension).StorageRate = newValue;
                    }
                }
            }
        }

        public double LinkedChannelSampleRate
        {
            get
            {
                var linkedChannel = ((IMalChannelLink)MalNode).LinkedChannel;
                if (linkedChannel != null)
                {
                    return linkedChannel.SampleRate;
                }
                // NaN marks a link with no linked channel, and InitAfterUserCreate checks for it
                // before copying a rate.
                return double.NaN;
            }
        }

        public bool LinkedChannelCyclic
        {
            get
            {
                var linkedChannel = ((IMalChannelLink)MalNode).LinkedChannel as IMalChannel;
                if (linkedChannel != null)
                {
                    return linkedChannel.Cyclic;
                }
                // A missing channel, or one that is not an IMalChannel, counts as cyclic, so such
                // a link ends up with periodic sampling.
                return true;
            }
        }

        /// <summary>
        /// Initialize user created node
        /// </summary>
        public override void InitAfterUserCreate()
        {
            // The parent's mode parameter is unboxed as an int before the enum cast.
            switch ((TimelogSignalGroup.TimelogStorageMode)(int)MalNode.ParentMalNode.GetParameter("StorageMode"))
            {
                case TimelogSignalGroup.TimelogStorageMode.Fixed:
                    // In fixed mode the link copies the group's rate as it is and always samples
                    // periodically.
                    StorageRate = (double)MalNode.ParentMalNode.GetParameter("StorageRate");
                    SampleType = TimelogSignalGroup.TimelogSampleType.periodic;
                    break;
                case TimelogSignalGroup.TimelogStorageMode.FromChannel:
                case TimelogSignalGroup.TimelogStorageMode.Individual:
                    if (!double.IsNaN(LinkedChannelSampleRate))
                    {
                        // The rate is rounded to three decimals, so 0.0123456 becomes 0.012. If
                        // the channel's rate is unknown, both values are left untouched.
                        StorageRate = Math.Round(LinkedChannelSampleRate, 3);
                        if (LinkedChannelCyclic)
                        {
                            SampleType = TimelogSignalGroup.TimelogSampleType.periodic;
                        }
                        else
                        {
                            SampleType = TimelogSignalGroup.TimelogSampleType.on_receive;
                        }
                    }

                    break;
                case TimelogSignalGroup.TimelogStorageMode.OnReceive:
                    SampleType = TimelogSignalGroup.TimelogSampleType.on_receive;
                    break;
                case TimelogSignalGroup.TimelogStorageMode.OnUpdate:
                    SampleType = TimelogSignalGroup.TimelogSampleType.on_update;
                    break;
                default:
                    // do nothing
                    break;
            }
        }

        public static void DoExport(DatalogConfigurationWriter iw, double storageRate, bool sharedSampleRate,TimelogSignalGroup.TimelogSampleType sampleType, List<IMalNode> nodes)
        {
            if (nodes == null || nodes.Count == 0)
            {
                return;
            }

            // Links without a linked channel, or whose channel is inactive, are dropped here.
            var linkedNodes = nodes.Where(x => ((IMalChannelLink)x).LinkedChannel != null && ((IMalChannelLink)x).LinkedChannel.Active).ToList();
            // Manual CAN signals come first, sorted by their export order, followed by the other
            // linked signals in their given order.
            var orderedNodes = linkedNodes.Where(x => ((IMalChannelLink)x).LinkedChannel.Extension is SignalCanManual).OrderBy(x=>((SignalCanManual)((IMalChannelLink)x).LinkedChannel.Extension).ExportOrder).ToList();
            orderedNodes.AddRange(linkedNodes.Where(x=> !(((IMalChannelLink)x).LinkedChannel.Extension is SignalCanManual)));

            // Links bound to a sub-configuration but with no linked channel go last, since the
            // base CanExport lets such links export.
            var subConfigNodes = nodes.Where(x => ((LoggerObject)x.Extension).IsLinkedToSubConfig && ((IMalChannelLink)x).LinkedChannel == null).ToList();
            orderedNodes.AddRange(subConfigNodes);

            foreach (var malNode in orderedNodes)
            {
                var channelExtension = malNode.Extension as TimelogSignalGroupChannelLink;
                if (channelExtension != null)
                {
                    if (sampleType == TimelogSignalGroup.TimelogSampleType.periodic)
                    {
                        if (channelExtension.SampleType == TimelogSignalGroup.TimelogSampleType.periodic)
                        {
                            // With a group rate of 0.01, a link at 0.0105 (difference 0.0005) is
                            // exported, but one at 0.02 is skipped unless the rate is shared.
                            if (sharedSampleRate || !(Math.Abs(channelExtension.StorageRate - storageRate) > 0.001))
                            {
                                ((LoggerObject)malNode.Extension).DoExport(iw);
                            }
                        }
                    }
                    else if (channelExtension.SampleType == sampleType)
                    {
                        // For non-periodic types, every link whose sample type matches is
                        // exported, whatever its rate.
                        channelExtension.DoExport(iw);
                    }
                }
            }
        }

        /// <summary>
        /// Export object
        /// </summary>
        /// <param name="iw">Datalog configuration writer</param>
        /// <returns>Empty string if successful or error description</returns>
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
            {
                return string.Empty;
            }

            // CanExport is checked first so that a skipped link writes no empty signal element.
            // base.DoExport refreshes the namespace name before writing it inside the tags.
            iw.WriteOpenTag("signal");

            base.DoExport(iw);

            iw.WriteCloseTag("signal");

            return string.Empty;
        }
    }
}
