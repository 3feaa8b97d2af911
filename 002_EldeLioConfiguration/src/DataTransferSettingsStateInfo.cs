/*
 * Exports custom state info signals. The settings node wraps its child signals in a
 * stateinfo_customelements element. The static helper writes each child whose extension is a
 * DataTransferSettingsStateInfoChannelLink as a signal element holding the ChannelLink's own
 * output.
 */
using System.Collections.Generic;

using CALVETIX;
using CALVETIX.Shared.Model;
using CALVETIX.Visual.Dialogs;
using CALVETIX.Shared.Base;
using CALVETIX.Shared.Base.ErrorHandling;

using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class DataTransferSettingsStateInfo : LoggerObject
    {
        /// <summary>
        /// Writes the custom state info elements into the datalog config file
        /// </summary>
        public string DoExport(DatalogConfigurationWriter iw)
        {
            if (!this.CanExport())
            {
                return string.Empty;
            }

            List<IMalNode> signalList = MalNode.ChildMalNodeList;
            // With a null or empty child list nothing is written, so no stateinfo_customelements
            // element is produced for a node without children.
            if (signalList == null || signalList.Count == 0)
            {
                return string.Empty;
            }
            iw.WriteOpenTag("stateinfo_customelements");

            DataTransferSettingsStateInfoChannelLink.DoExport(iw, signalList);

            iw.WriteCloseTag("stateinfo_customelements");

            return string.Empty;
        }

    }

    public class DataTransferSettingsStateInfoChannelLink : ChannelLink
    {
        public static void DoExport(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            foreach (IMalNode item in nodes)
            {
                // Children with another extension type are skipped silently through the as cast,
                // so the wrapper can still end up empty.
                DataTransferSettingsStateInfoChannelLink connector =
                    item.Extension as DataTransferSettingsStateInfoChannelLink;

                if (connector != null)
                {
                    connector.DoExport(iw);
                }
            }

        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            // A link whose CanExport fails writes no signal element at all.
            if (!this.CanExport())
            {
                return string.Empty;
            }

            iw.WriteOpenTag("signal");

            base.DoExport(iw);

            iw.WriteCloseTag("signal");

            return string.Empty;
        }
    }
}
