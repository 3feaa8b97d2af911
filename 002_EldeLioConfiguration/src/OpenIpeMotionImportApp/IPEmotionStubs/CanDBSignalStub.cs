/*
 * Holds the settings of one CAN database signal in memory: an identifier, an optional set of data
 * filters, multiplexer layout values and a rule for which named properties may be edited. The data
 * filter collection is created on the first add and dropped again when the last filter is removed,
 * so readers of DataFilters must expect null. Editability is decided here for four property names
 * and passed to the base signal for all others. GetCheckedValue accepts only text of 1 to 32
 * characters.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.Model;
using CALVETIX.Shared.Types;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    [ExcludeFromCodeCoverage]
    public class CanDBSignalStub : SignalStub, ICanDBSignal
    {
        private IGenericParamObjectCollection<IDataFilter> dataFilterList;
        private const string PROPERTY_CAN_ID = "CanId";
        private const string PROPERTY_DATA_FILTERS = "DataFilters";
        private const string PROPERTY_TIMEOUT = "Timeout";
        private const string PROPERTY_SAMPLING_RATE = "SamplingRate";
        private const int MinChar = 1;
        private const int MaxChar = 32;

        public CanDBSignalStub()
        {
            // The identifier starts at 10 until a caller assigns another. The multiplexer list is
            // created here, so AddMultiplexerValue and RemoveMultiplexerValue never see null.
            CanID = 10;
            MultiplexerValues = new List<uint>();
            MultiplexerType = MultiplexerType.MT_None;
            MultiplexerBitCount = 0;
        }

        #region CanBusSignal members
        public uint CanID { get; set; }
        #endregion

        #region Datafilter Methods
        public void AddDataFilter(IDataFilter dataFilter)
        {
            if (this.dataFilterList == null)
            {
                this.dataFilterList = new GenericParamObjectCollection<IDataFilter>();
            }

            this.dataFilterList.Add(dataFilter);
        }

        public IGenericParamObjectCollection<IDataFilter> DataFilters => this.dataFilterList;

        public void RemoveDataFilter(IDataFilter dataFilter)
        {
            if (this.dataFilterList != null)
            {
                this.dataFilterList.Remove(dataFilter);

                // Dropping the empty collection keeps "no filters" represented by a null
                // DataFilters, the same state a new signal starts in.
                if (this.dataFilterList.Count < 1)
                {
                    this.dataFilterList = null;
                }
            }
        }
        #endregion

        #region ICANDBSignal Members
        public double Timeout
        {
            get { return 0.0; }
            set { throw new NotImplementedException(); }
        }

        public MultiplexerType MultiplexerType { get; set; }

        public int UpdateBitPosition { get; set; }

        public string SendConditions { get; set; }

        public string MultiplexerSignalKey { get; set; }

        public int MultiplexerBitCount { get; set; }

        public ByteOrder MultiplexerByteOrder { get; set; }

        public int MultiplexerStartBit { get; set; }

        public IList<uint> MultiplexerValues { get; private set; }

        /// <summary>
        /// Duplicates are kept. RemoveMultiplexerValue removes only the first matching entry and
        /// does nothing when the value is absent.
        /// </summary>
        public void AddMultiplexerValue(uint value)
        {
            this.MultiplexerValues.Add(value);
        }

        public void RemoveMultiplexerValue(uint value)
        {
            this.MultiplexerValues.Remove(value);
        }

        #endregion

        public override bool IsPropertyEditable(string propertyType)
        {
            // Names are compared by exact, case-sensitive string match. The identifier and the
            // filter list are reported read-only, while timeout and sampling rate are reported
            // editable.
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

        protected override object GetCheckedValue(object value, ref string errorDescription)
        {
            // value must be non-null, because ToString is called on it directly. Example: a
            // 40-character string exceeds MaxChar and yields null, while "A" is returned
            // unchanged.
            var tmpValue = value.ToString();
            if (tmpValue.Length < MinChar)
            {
                return null;
            }

            if (tmpValue.Length > MaxChar)
            {
                return null;
            }

            return tmpValue;
        }
    }
}
