/*
 * Models XCP DAQ lists for the import as in-memory objects built on the inherited DAQ list stub.
 * The base XCP list keeps event, ODT and packed-mode settings as auto-properties, reports itself
 * as its own transport layer, and copies CPU load data into CpuLoadConsumption copies. The CAN
 * variant adds a CAN identifier, and the predefined variant manages ODT children, exposing them as
 * a fresh list on each read. Editability checks fall through from the most derived override down
 * to the inherited base.
 */
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.Model;
using CALVETIX.Shared.Types;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    [ExcludeFromCodeCoverage]
    public class XcpDaqListStub : DaqListStub, IXcpDaqListImporter
    {
        /// <summary>
        /// These names are accepted by IsPropertyEditable in addition to whatever the inherited
        /// check accepts.
        /// </summary>
        private const string PROPERTY_EVENT_PRIORITY = "EventPriority";
        private const string PROPERTY_IS_PREDEFINED = "IsPredefined";
        private const string PROPERTY_LIST_TYPE = "ListType";
        private const string PROPERTY_MAX_ODT = "MaxOdt";
        private const string PROPERTY_MAX_ODT_ENTRIES = "MaxOdtEntries";
        private const string PROPERTY_PRESCALER = "Prescaler";
        private const string PROPERTY_CONSISTENCY = "DaqConsistency";
        private const string PROPERTY_DAQ_PACKED_MODE_SUPPORTED = "DaqPackedModeSupported";
        private const string PROPERTY_DAQ_PACKED_MODE_MANDATORY = "DaqPackedModeMandatory";
        private const string PROPERTY_DAQ_PACKED_MODE_GROUPED_BY = "DaqPackedModeGroupedBy";
        private const string PROPERTY_DAQ_PACKED_MODE_TIME_STAMP_TYPE = "DaqPackedModeTimeStampType";
        private const string PROPERTY_DAQ_PACKED_MODE_SAMPLE_COUNT = "DaqPackedModeSampleCount";
        private const string PROPERTY_DAQ_PACKED_MODE_SAMPLE_COUNT_VALUES = "DaqPackedModeSampleCountValues";

        public XcpDaqListStub()
        {
            // A new list starts not predefined, with prescaler 1, ODT consistency and no sample
            // count values; the other properties keep their type defaults.
            IsPredefined = false;
            Prescaler = 1;
            DaqConsistency = DaqConsistency.Odt;
            this.DaqPackedModeSampleCountValues = null;
        }

        /// <summary>
        /// The bool flag is ignored; the signal goes to the inherited AddChild as is.
        /// </summary>
        public void AddSignal(IXcpSignal signal, bool signalAlreadyExists)
        {
            AddChild(signal);
        }

        /// <summary>
        /// This hides the inherited SignalList with new, so a reference typed as XcpDaqListStub
        /// always gets null, while a reference typed as the base class still reaches the base
        /// member.
        /// </summary>
        public new ISignalList SignalList
        { 
            get 
            {
                return null;
            }
        }

        /// <summary>
        /// The bool flag is ignored; removal goes to the inherited RemoveChild.
        /// </summary>
        public void RemoveSignal(IXcpSignal signal, bool signalWillBeReused)
        {
            RemoveChild(signal);
        }

        public ushort EventNo { get; set; }

        public byte EventPriority { get; set; }
        
        public byte FirstPid { get; set; }

        public ushort ListNo { get; set; }

        public byte ListType { get; set; }
        
        public byte MaxOdt { get; set; }

        public byte MaxOdtEntries { get; set; }

        public uint NoValueTimeout { get; set; }

        public IXcpDaqTransLayer TransportLayer
        {
            // The list itself serves as its transport layer, so reading this property returns the
            // same object; assigning any value, null included, throws ApplicationException.
            get { return this; }
            set { throw new System.ApplicationException("TransportLayer"); }
        }

        public byte Prescaler { get; set; }

        public bool IsPredefined { get; set; }

        public bool IsDynamic { get; set; }

        public bool IsFixedEventNumber { get; set; }

        public override int MaxPollingChannelCount
        {
            // The limit is fixed, the same for every instance, and does not depend on MaxOdt or
            // MaxOdtEntries.
            get { return 253; }
        }

        /// <summary>
        /// These setters store the given reference as is, while SetCpuLoadDaq and SetCpuLoadStim
        /// store a copy.
        /// </summary>
        public ICpuLoadConsumption CpuLoadDaq { get; set; }
        public ICpuLoadConsumption CpuLoadStim { get; set; }

        public double CpuLoadOdtFactorQueue { get; set; }

        public double CpuLoadOdtElementLoad { get; set; }

        public void SetCpuLoadDaq(ICpuLoadConsumption src)
        {
            if (src == null)
            {
                this.CpuLoadDaq = null;
                return;
            }

            // Because this is a copy, later changes to src, including its entry-size table, do not
            // reach this list.
            this.CpuLoadDaq = new CpuLoadConsumption(src);
        }

        public void SetCpuLoadStim(ICpuLoadConsumption src)
        {
            if (src == null)
            {
                this.CpuLoadStim = null;
                return;
            }

            this.CpuLoadStim = new CpuLoadConsumption(src);
        }

        public double CycleTime { get; set; }

        public override bool IsPropertyEditable(string propertyType)
        {
            // Thirteen names are accepted here; anything else, null included, is decided by the
            // inherited check.
            switch (propertyType)
            {
                case PROPERTY_EVENT_PRIORITY:
                case PROPERTY_IS_PREDEFINED:
                case PROPERTY_LIST_TYPE:
                case PROPERTY_MAX_ODT:
                case PROPERTY_MAX_ODT_ENTRIES:
                case PROPERTY_PRESCALER:
                case PROPERTY_CONSISTENCY:
                case PROPERTY_DAQ_PACKED_MODE_SUPPORTED:
                case PROPERTY_DAQ_PACKED_MODE_MANDATORY:
                case PROPERTY_DAQ_PACKED_MODE_GROUPED_BY:
                case PROPERTY_DAQ_PACKED_MODE_TIME_STAMP_TYPE:
                case PROPERTY_DAQ_PACKED_MODE_SAMPLE_COUNT:
                case PROPERTY_DAQ_PACKED_MODE_SAMPLE_COUNT_VALUES:
                    return true;              
            }

            return base.IsPropertyEditable(propertyType);
        }

        /// <summary>
        /// Provides access to / modification of the DAQ list's property "DaqConsistency".
        /// </summary>
        public DaqConsistency DaqConsistency { get; set; }

        /// <summary>
        /// Provides access to / modification of the DAQ list's property "DaqPackedModeSupported".
        /// </summary>
        public bool DaqPackedModeSupported { get; set; }

        /// <summary>
        /// Provides access to / modification of the DAQ list's property "DaqPackedModeMandatory".
        /// </summary>
        public bool DaqPackedModeMandatory { get; set; }

        /// <summary>
        /// Provides access to / modification of the DAQ list's property "DaqPackedModeGroupedBy".
        /// </summary>
        public DaqPackedModeGroupedBy DaqPackedModeGroupedBy { get; set; }

        /// <summary>
        /// Provides access to / modification of the DAQ list's property "DaqPackedModeTimeStampType".
        /// </summary>
        public DaqPackedModeTimeStampType DaqPackedModeTimeStampType { get; set; }

        /// <summary>
        /// Provides access to / modification of the DAQ list's property "DaqPackedModeSampleCount".
        /// </summary>
        public ushort DaqPackedModeSampleCount { get; set; }

        /// <summary>
        /// Provides access to / modification of the DAQ list's property "DaqPackedModeSampleCountValues".
        /// </summary>
        public ushort[] DaqPackedModeSampleCountValues { get; set; }
    }

    /// <summary>
    /// Outside code cannot reassign the three factors or the table reference, since they have
    /// private setters, but the table's contents stay writable through IDictionary.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class CpuLoadConsumption : ICpuLoadConsumption
    {
        /// <summary>
        /// src and its OdtEntrySizeFactorTable must be non-null; a null for either throws
        /// NullReferenceException.
        /// </summary>
        public CpuLoadConsumption(ICpuLoadConsumption src)
        {
            this.CpuLoadDaqFactor = src.CpuLoadDaqFactor;
            this.CpuLoadOdtFactorDaq = src.CpuLoadOdtFactorDaq;
            this.CpuLoadOdtEntryFactor = src.CpuLoadOdtEntryFactor;
            // A new dictionary is filled key by key, so the copy shares no table with src; for
            // example, a source table {1: 0.5, 4: 1.2} yields an equal but separate table.
            this.OdtEntrySizeFactorTable = new System.Collections.Generic.Dictionary<ushort, double>();
            foreach (var entrySize in src.OdtEntrySizeFactorTable.Keys)
            {
                this.OdtEntrySizeFactorTable.Add(entrySize, src.OdtEntrySizeFactorTable[entrySize]);
            }
        }

        /// <summary>
        /// Provides read access to the cpu-load's factor of a DAQ-list.
        /// </summary>
        public double CpuLoadDaqFactor { get; private set; }

        /// <summary>
        /// Provides read access to the cpu-load's factor of an ODT of a DAQ-list.
        /// </summary>
        public double CpuLoadOdtFactorDaq { get; private set; }

        /// <summary>
        /// Provides read access to the cpu-load's factor of the ODT's entries / data fields of a DAQ-list.
        /// </summary>
        public double CpuLoadOdtEntryFactor { get; private set; }

        /// <summary>
        /// Provides access to / modification of the cpu load's odt-entry-size-factor-table of a DAQ-list.
        /// </summary>
        public System.Collections.Generic.IDictionary<ushort, double> OdtEntrySizeFactorTable { get; private set; }
    }

    [ExcludeFromCodeCoverage]
    public class XcpDaqListCanStub : XcpDaqListStub, IXcpDaqCan
    {
        private const string PROPERTY_CAN_ID = "CanId";

        public uint CanID { get; set; }

        public override bool IsPropertyEditable(string propertyType)
        {
            // Only "CanId" is added here; every other name goes down the XcpDaqListStub chain.
            if (propertyType == PROPERTY_CAN_ID)
                return true;
            return base.IsPropertyEditable(propertyType);
        }
    }

    [ExcludeFromCodeCoverage]
    public class XcpPredefinedDaqListStub : XcpDaqListStub, IXcpPredefinedDaqList
    {
        /// <summary>
        /// AddOdt and RemoveOdt pass the ODT to the inherited child handling with no check of their
        /// own.
        /// </summary>
        public void AddOdt(IOdt odt)
        {
            AddChild(odt);
        }

        public IOdtList OdtList
        {
            get
            {
                // A new OdtListStub is built on every read, holding the ODT children that
                // GetChildListWithType returns for OdtStub.
                var list = new OdtListStub();
                foreach (OdtStub odt in GetChildListWithType(typeof(OdtStub), true))
                {
                    list.Add(odt);
                }
                return list;
            }
        }

        public void RemoveOdt(IOdt odt)
        {
            RemoveChild(odt);
        }
    }

    [ExcludeFromCodeCoverage]
    public class XcpPredefinedDaqListCanStub : XcpPredefinedDaqListStub, IXcpDaqCan
    {
        /// <summary>
        /// Unlike XcpDaqListCanStub, this class has no IsPropertyEditable override that accepts
        /// "CanId", so that name is decided by the XcpDaqListStub chain.
        /// </summary>
        public uint CanID { get; set; }
    }
}
