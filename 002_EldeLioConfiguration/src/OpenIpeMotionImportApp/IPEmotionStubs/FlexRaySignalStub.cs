using System.Collections.Generic;
using CALVETIX.Acquisition.Model;
using CALVETIX.Import.Handler;
using CALVETIX.Import.Interfaces;
using CALVETIX.Shared.Types;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// the simulated signal for the OpenIpeMotionImportApp.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class FlexRaySignalStub : SignalStub, IFlexRaySignal
    {
        #region Fields
        /// <summary>
        /// MultiCycle list.
        /// </summary>
        public IList<IFlexRaySignalMultiCycle> MultiCycleList { get; } =
            new List<IFlexRaySignalMultiCycle>();

        /// <summary>
        /// Stays null until the first AddDataFilter call, and is set back to null when the last
        /// filter is removed. Null means "no filters", as DataFilters documents.
        /// </summary>
        private IGenericParamObjectCollection<IDataFilter> dataFilters;
        #endregion

        #region Constants
        /// <summary>
        /// Name of the sampling rate property.
        /// </summary>
        private const string PROPERTY_SAMPLING_RATE = "SamplingRate";
        /// <summary>
        /// Name of the update bit position property.
        /// </summary>
        private const string PROPERTY_UPDATE_BIT_POSITION = "UpdateBitPosition";

        #endregion // Constants

        #region Constructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        public FlexRaySignalStub()
        {
            // The update bit position starts at -1, below any non-negative bit index.
            this.UpdateBitPosition = -1;
            // The setter is private, so this is the only place the list is created.
            // AddMultiplexerValue and RemoveMultiplexerValue depend on it being non-null.
            this.MultiplexerValues = new List<uint>();
            // A new signal starts as not multiplexed, with a multiplexer width of 0 bits.
            this.MultiplexerType = MultiplexerType.None;
            this.MultiplexerBitCount = 0;
        }

        #endregion // Constructor

        #region Properties

        /// <summary>
        /// Gets / sets the update bit position.
        /// </summary>
        public int UpdateBitPosition { get; set; }

        /// <summary>
        /// Gets / sets the send conditions.
        /// </summary>
        public string SendConditions { get; set; }

        /// <summary>
        /// Adds a data filter to the end of the list
        /// </summary>
        /// <param name="dataFilter">The data filter to add</param>
        public void AddDataFilter(IDataFilter dataFilter)
        {
            // The collection is created lazily on the first add. Until then DataFilters returns
            // null, not an empty collection.
            if (this.dataFilters == null)
            {
                this.dataFilters = new GenericImportedParamObjectCollection<IDataFilter>();
            }
            dataFilters.Add(dataFilter);
        }

        /// <summary>
        /// Gets the data filters or null if the signal has no filters
        /// </summary>
        public IGenericParamObjectCollection<IDataFilter> DataFilters
        {
            // This returns null when the signal has no filters, both before the first add and
            // after the last remove. Callers must null-check.
            get { return this.dataFilters; }
        }

        /// <summary>
        /// Removes the specified data filter
        /// </summary>
        /// <param name="dataFilter">The data filter to remove</param>
        public void RemoveDataFilter(IDataFilter dataFilter)
        {
            // Removing from a signal that has no filters does nothing.
            if (this.dataFilters != null)
            {
                this.dataFilters.Remove(dataFilter);
                // Once the last filter is gone the field goes back to null, which keeps the "null
                // means no filters" rule. The next AddDataFilter creates a new collection.
                if (this.dataFilters.Count < 1)
                {
                    this.dataFilters = null;// - no more filters
                }
            }
        }


        /// <summary>
        /// Adds a cycle definition in which this FlexRay Signal is merged.
        /// </summary>
        /// <param name="cycle"></param>
        public void AddCycle(IFlexRaySignalMultiCycle cycle)
        {
            // The list accepts duplicates, so adding the same cycle twice stores it twice.
            this.MultiCycleList.Add(cycle);
        }

        /// <summary>
        /// Removes a cycle definition.
        /// </summary>
        /// <param name="cycle"></param>
        public void RemoveCycle(IFlexRaySignalMultiCycle cycle)
        {
            // List.Remove takes out only the first matching entry. It returns false and changes
            // nothing when the cycle is absent.
            this.MultiCycleList.Remove(cycle);
        }

        #endregion // Properties


        #region IImportedMultiplexedSignal

        /// <summary>
        /// Type of the multiplexer.
        /// </summary>
        public MultiplexerType MultiplexerType { get; set; }

        /// <summary>
        /// Signal key of the independant switch signal.
        /// </summary>
        public string MultiplexerSignalKey { get; set; }

        /// <summary>
        /// Bit count of the multiplexer.
        /// </summary>
        public int MultiplexerBitCount { get; set; }

        /// <summary>
        /// Byte order of the multiplexer.
        /// </summary>
        public ByteOrder MultiplexerByteOrder { get; set; }

        /// <summary>
        /// Start bit of the multiplexer.
        /// </summary>
        public int MultiplexerStartBit { get; set; }

        /// <summary>
        /// List of all MultiplexerValues to the multiplexer.
        /// </summary>
        public IList<uint> MultiplexerValues { get; private set; }


        /// <summary>
        /// <see cref="IImportedMultiplexedSignal.AddMultiplexerValue(uint)"/>
        /// </summary>
        public void AddMultiplexerValue(uint value)
        {
            // There is no duplicate check. The same multiplexer value can appear more than once.
            this.MultiplexerValues.Add(value);
        }

        /// <summary>
        /// <see cref="IImportedMultiplexedSignal.RemoveMultiplexerValue(uint)"/>
        /// </summary>
        public void RemoveMultiplexerValue(uint value)
        {
            // Only the first occurrence of the value is removed. A value that is not present
            // leaves the list unchanged.
            this.MultiplexerValues.Remove(value);
        }
        #endregion // IImportedMultiplexedSignal






        #region IsPropertyEditable

        /// <summary>
        /// Returns whether the passed Propertyname can be edited by the user.
        /// </summary>
        /// <param name="propertyType"></param>
        /// <returns></returns>
        public override bool IsPropertyEditable(string propertyType)
        {
            // Only the sampling rate and the update bit position are decided here. Every other
            // name goes to SignalStub, so its unknown-name handling applies.
            switch (propertyType)
            {
                case PROPERTY_SAMPLING_RATE:
                    return true;

                case PROPERTY_UPDATE_BIT_POSITION:
                    return true;

                default:
                    return base.IsPropertyEditable(propertyType);
            }
        }
        #endregion // IsPropertyEditable

        #region Variables

        /// <summary>
        /// Allows minimum char.
        /// </summary>
        private const int MinChar = 1;

        /// <summary>
        /// Allows maximum char.
        /// </summary>
        private const int MaxChar = 256;
        #endregion // Variables

        #region GetCheckedValue

        /// <summary>
        /// Checks if the value input is correct.
        /// </summary>
        protected override object GetCheckedValue(object value, ref string errorDescription)
        {
            // The value must not be null, because ToString is called on it directly. The check is
            // made on the string form, whatever the input type.
            string checkedValue = value.ToString();

            // An empty string is rejected. Rejection is signalled only by returning null, and
            // errorDescription is left unchanged.
            if (checkedValue.Length < MinChar)
            {
                return null;
            }

            // The string may be 1 to 256 characters long. For example, 256 characters pass and 257
            // return null.
            if (checkedValue.Length > MaxChar)
            {
                return null;
            }

            // The string form is returned instead of the original object, so a non-string input
            // comes back as its text.
            return checkedValue;
        }

        #endregion // GetCheckedValue
    }
}
