/*
 * Writes an XCP DAQ list node to the datalog configuration as a "daqlist" element, then an "event"
 * element that can hold packed-mode settings. DoExportAll collects the sibling XCP DAQ lists under
 * one node and copies each list number into _listNo. It then moves some lists that sit in the
 * dynamic range onto free low numbers, and exports every collected list. DoExport writes _listNo
 * in place of the node's own number once DoExportAll has set it. HasPackedModeConfigured reports
 * whether any exportable child list has packed mode both supported and mandatory.
 */
using System;
using System.Linq;
using Lantavio.CsOmanager.Common;
using EldeLio.Configuration;
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Model;
using CALVETIX.Shared.Types;

namespace EldeLio
{
    /// <summary>
    /// Class for export of <see cref="MalNode">IMalDaqListXcp</see>
    /// </summary>
    public class EcuDaqListXcp : EcuDaqListBase
    {
        /// <summary>
        /// Lowest list number of a dynamic DAQ list; lists at or above it get a free list number on export
        /// </summary>
        private const ushort MinDynamicDaqListNo = 64512; //hex FC00
        /// <summary>
        /// Stays -1 until DoExportAll assigns it, and DoExport then falls back to daqList.ListNo.
        /// </summary>
        private int _listNo = -1;
        /// <summary>
        /// Return the `DAQ Packed Mode' string for the CALVETIX.Shared.Types.DaqPackedModeGroupedBy type
        /// </summary>
        /// <param name="groupedBy">Type of the argument #DaqPackedModeGroupedBy</param>
        /// <returns>String with the DAQ Packed Mode</returns>
        private string GetDaqPackedModeMode(DaqPackedModeGroupedBy groupedBy)
        {
            switch (groupedBy)
            {
                case DaqPackedModeGroupedBy.Element:
                    return "element_grouped";
                case DaqPackedModeGroupedBy.Event:
                    return "event_grouped";
            }
            // Any other grouping yields an empty string, and that empty string is still written as
            // the "mode" parameter.
            return string.Empty;
        }
        /// <summary>
        /// Return the `DAQ Packed Mode' timestamp mode string for the CALVETIX.Shared.Types.DaqPackedModeTimeStampType type
        /// </summary>
        /// <param name="timeStampType">Type of the argument #DaqPackedModeTimeStampType</param>
        /// <returns>String with the DAQ Packed Mode</returns>
        private string GetDaqPackedModeTimestampMode(DaqPackedModeTimeStampType timeStampType)
        {
            switch (timeStampType)
            {
                case DaqPackedModeTimeStampType.STSn:
                    return "sts_last";
                case DaqPackedModeTimeStampType.STSo:
                    return "sts_first";
            }
            // Any other timestamp type yields an empty string, and that empty string is written as
            // "timestamp_mode".
            return String.Empty;
        }
        /// <summary>
        /// Checks, if a node can be exported
        /// </summary>
        /// <returns>Is node exportable</returns>
        public override bool CanExport()
        {
            if (!base.CanExport())
                return false;

            // Besides the base checks, the node itself must be an XCP DAQ list.
            return MalNode is IMalDaqListXcp;
        }

        /// <summary>
        /// Checks if packed mode is configure for any children.
        /// </summary>
        /// <param name="malNode">Node with childs</param>
        /// <returns>True if packed mode is supported and mandatory</returns>
        public static bool HasPackedModeConfigured(IMalNode malNode)
        {
            // Filtering on CanExport first means each remaining node is an IMalDaqListXcp, so the
            // casts in Any cannot fail.
            return malNode.ChildMalNodeList.Where(x => (x.Extension as EcuDaqListXcp)?.CanExport() == true)
                .ToList().Any(x => ((IMalDaqListXcp)x).DaqPackedModeSupported == true && ((IMalDaqListXcp)x).DaqPackedModeMandatory == true);
        }

        /// <summary>
        /// Exports an EcuDaqList to a datalog configuration.
        /// </summary>
        /// <param name="iw">DatalogConfigurationWriter instance to determine file format</param>
        /// <returns>String, containing error messages</returns>
        public override String DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport()) return String.Empty;

            IMalDaqListXcp daqList = MalNode as IMalDaqListXcp;
            if (daqList == null)
                return String.Empty;

            // Only DAQ lists directly under an XCP protocol node are written; otherwise nothing is
            // emitted and an empty string is returned.
            if (!(MalNode.ParentMalNode is IMalProtocolXcp))
                return String.Empty;

            // For example, ListNo 3 is static, so first_pid is written even when it is 0; ListNo
            // 64512 is dynamic, so first_pid is written only when it is non-zero.
            bool useStaticNumbering = (daqList.ListNo < MinDynamicDaqListNo);

            iw.WriteOpenTag("daqlist");
            iw.WriteParameter("name", MalNode.Name, DatalogParameterType.String);
            iw.WriteParameter("source", MalNode, DatalogParameterType.String);
            // When DoExportAll has run, its possibly reassigned number wins; for example, a
            // dynamic list 64512 reassigned to 2 is written as daqlistnum 2.
            iw.WriteParameter("daqlistnum", _listNo < 0 ? Convert.ToInt32(daqList.ListNo) : _listNo, DatalogParameterType.Integer);
            iw.WriteParameter("eventchnum", daqList.EventNo, DatalogParameterType.Integer);
            iw.WriteParameter("eventchprescaler", daqList.Prescaler, DatalogParameterType.Integer);
            DoExportTriggerConfig(iw);
            if (useStaticNumbering || daqList.FirstPid != 0)
                iw.WriteParameter("first_pid", daqList.FirstPid, DatalogParameterType.Integer);
            if (daqList.MaxOdt != 0)
                iw.WriteParameter("max_odt", daqList.MaxOdt, DatalogParameterType.Integer);
            if (daqList.MaxOdtEntries != 0)
                iw.WriteParameter("max_odt_entries", daqList.MaxOdtEntries, DatalogParameterType.Integer);
            // fixed_event repeats the event number only for fixed events and is 0 otherwise.
            iw.WriteParameter("fixed_event", (daqList.IsFixedEventNumber) ? daqList.EventNo : 0, DatalogParameterType.Integer);

            IMalDaqListXcpCan daqListXcpCan = MalNode as IMalDaqListXcpCan;
            if (daqListXcpCan != null)
            {
                iw.WriteParameter("dto", daqListXcpCan.CanID, DatalogParameterType.CanId);
                // Bit 31 of the CAN ID marks an extended identifier; for example, 0x80000123 gives
                // extid 1 and 0x123 gives 0.
                iw.WriteParameter("extid", ((daqListXcpCan.CanID & 0x80000000) == 0x80000000) ? 1 : 0, DatalogParameterType.Integer);
            }

            iw.WriteParameter("priority", daqList.EventPriority, DatalogParameterType.Integer);
            iw.WriteParameter("predefined", daqList.IsPredefined, DatalogParameterType.Bool);
            iw.WriteParameter("daq_packed_mode_supported", daqList.DaqPackedModeSupported, DatalogParameterType.Bool);
            iw.WriteParameter("expected_updaterate", MalNode.SampleRate, DatalogParameterType.Double);
            iw.WriteCloseTag("daqlist");

            iw.WriteOpenTag("event");
            iw.WriteParameter("num", daqList.EventNo, DatalogParameterType.Integer);
            iw.WriteParameter("name", MalNode.Name, DatalogParameterType.String);
            iw.WriteParameter("period", daqList.SampleInterval, DatalogParameterType.Milliseconds);
            // The packed-mode block is nested inside the event element and appears only when
            // packed mode is supported.
            if (daqList.DaqPackedModeSupported)
            {
                iw.WriteOpenTag("daq_packed_mode");
                iw.WriteParameter("mode", GetDaqPackedModeMode(daqList.DaqPackedModeGroupedBy), DatalogParameterType.StringWithoutInvComma);
                iw.WriteParameter("timestamp_mode", GetDaqPackedModeTimestampMode(daqList.DaqPackedModeTimeStampType), DatalogParameterType.StringWithoutInvComma);
                iw.WriteParameter("usage", daqList.DaqPackedModeMandatory ? "mandatory" : "optional", DatalogParameterType.StringWithoutInvComma);
                // One sample_count parameter is written per configured value, in list order.
                foreach (var item in daqList.DaqPackedModeSampleCountValues)
                    iw.WriteParameter("sample_count", item, DatalogParameterType.Integer);
                iw.WriteCloseTag("daq_packed_mode");
            }
            iw.WriteCloseTag("event");
            return String.Empty;
        }

        public static new void DoExportAll(IMalNode malNode, DatalogConfigurationWriter iw)
        {
            // DTO-type lists are left out of both renumbering and export.
            var children = malNode.ChildMalNodeList
                .Where(x => x.Extension is EcuDaqListXcp && x is IMalDaqListXcp && ((IMalDaqListXcp)x).DaqType != MalDaqListTypeXcp.DTO)
                .ToList();
            // This first pass seeds every collected list, inactive ones included, so the
            // free-number search below sees all numbers in use.
            foreach (var child in children)
            {
                ((EcuDaqListXcp)child.Extension)._listNo = ((IMalDaqListXcp)child).ListNo;
            }

            // Only active lists that have children are renumbered; inactive or empty lists keep
            // their number even if it is dynamic.
            foreach (var daq in children.Where(x => x.Active && x.ChildMalNodeList.Count > 0))
            {
                // Lists below 0xFC00 keep their static number.
                if (((EcuDaqListXcp)daq.Extension)._listNo < MinDynamicDaqListNo)
                    continue;

                // find free list number
                for (ushort i = 0; i < UInt16.MaxValue; i++)
                {
                    // Numbers already assigned to earlier lists in this loop count as taken. For
                    // example, with lists 0, 1, 64512 and 64513, the two dynamic lists get 2 and
                    // 3. If no number is free, the list keeps its dynamic number.
                    if (children.Any(x => x != daq && ((EcuDaqListXcp)x.Extension)._listNo == i))
                        continue;

                    ((EcuDaqListXcp)daq.Extension)._listNo = i;
                    break;
                }
            }

            // Export runs only after every number is settled, in child order, and also covers
            // inactive and childless lists; DoExport decides for each whether to write.
            foreach (var item in children)
                ((EcuDaqListXcp)item.Extension).DoExport(iw);
        }
    }
}
