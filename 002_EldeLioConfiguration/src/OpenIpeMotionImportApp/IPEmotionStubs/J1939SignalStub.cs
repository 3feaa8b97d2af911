/*
 * Describes a J1939 signal with its SPN, CAN identifier, data filters and multiplexer settings, on
 * top of SignalStub. Data filters live in a collection that exists only while it holds at least
 * one filter. IsPropertyEditable overrides a few names before deferring to the base class.
 */
namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using CALVETIX.Acquisition.Model;
    using CALVETIX.Shared.Types;

    [ExcludeFromCodeCoverage]
    public class J1939SignalStub : SignalStub, IJ1939Signal
    {
        /// <summary>
        /// Stays null until the first AddDataFilter call and returns to null when the last filter
        /// is removed, so DataFilters yields null rather than an empty collection.
        /// </summary>
        private IGenericParamObjectCollection<IDataFilter> dataFilterList = null;

        private const string PROPERTY_CAN_ID = "CanId";
        private const string PROPERTY_DATA_FILTERS = "DataFilters";
        private const string PROPERTY_TIMEOUT = "Timeout";
        private const string PROPERTY_SAMPLING_RATE = "SamplingRate";

        private const int MinChar = 1;

        /// <summary>
        /// A plain list, so duplicate values are kept and RemoveMultiplexerValue drops only the
        /// first match.
        /// </summary>
        public IList<uint> MultiplexerValues { get; } = new List<uint>();

        public J1939SignalStub()
        {
            // CanID starts at 10 rather than the default 0.
            this.CanID = 10;
        }

        public uint CanID { get; set; }

        public void AddDataFilter(IDataFilter dataFilter)
        {
            if (this.dataFilterList == null)
            {
                this.dataFilterList = new GenericParamObjectCollection<IDataFilter>();
            }

            ((ICollection<IDataFilter>)this.dataFilterList).Add(dataFilter);
        }

        public IGenericParamObjectCollection<IDataFilter> DataFilters
        {
            get
            {
                return this.dataFilterList;
            }
        }

        /// <summary>
        /// Removing an absent filter, or calling this before any filter was added, changes nothing.
        /// Once the count drops below 1, the collection is released.
        /// </summary>
        public void RemoveDataFilter(IDataFilter dataFilter)
        {
            if (this.dataFilterList != null)
            {
                ((ICollection<IDataFilter>)this.dataFilterList).Remove(dataFilter);
                if (((ICollection<IDataFilter>)this.dataFilterList).Count < 1)
                {
                    this.dataFilterList = null;
                }
            }
        }

        public double Timeout
        {
            get
            {
                return 0;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public int SPN { get; set; }

        public MultiplexerType MultiplexerType { get; set; }

        public string MultiplexerSignalKey { get; set; }

        public int MultiplexerBitCount { get; set; }

        public ByteOrder MultiplexerByteOrder { get; set; }

        public int MultiplexerStartBit { get; set; }

        public void AddMultiplexerValue(uint value)
        {
            this.MultiplexerValues.Add(value);
        }

        public void RemoveMultiplexerValue(uint value)
        {
            this.MultiplexerValues.Remove(value);
        }

        /// <summary>
        /// Timeout and SamplingRate report true, CanId and DataFilters report false, and all other
        /// names go to SignalStub.
        /// </summary>
        public override bool IsPropertyEditable(string propertyType)
        {
            switch (propertyType)
            {
                case PROPERTY_TIMEOUT:
                    return true;
                case PROPERTY_CAN_ID:
                case PROPERTY_DATA_FILTERS:
                    return false;
                case PROPERTY_SAMPLING_RATE:
                    return true;
                default:
                    return base.IsPropertyEditable(propertyType);
            }
        }

        /// <summary>
        /// Accepts any value whose text has at least MinChar characters and returns that text. An
        /// empty string yields null and leaves errorDescription unchanged.
        /// </summary>
        protected override object GetCheckedValue(object value, ref string errorDescription)
        {
            string name = value.ToString();

            if (name.Length < MinChar)
            {
                return null;
            }

            return name;
        }
    }
}
