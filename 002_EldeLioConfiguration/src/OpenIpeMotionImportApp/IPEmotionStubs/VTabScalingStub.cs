/*
 * Keeps a value-to-text table in memory as a list of range entries, with the scaling's factor,
 * offset, default text and transformation mode beside it. CreateNewEntry creates each entry empty
 * and appends it, and entries are read back by count and index. The entry class orders ranges by
 * lower bound, then upper bound, then text.
 */
using CALVETIX.Acquisition.Model;
using CALVETIX.Import.Interfaces;
using CALVETIX.Shared.Types;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    [ExcludeFromCodeCoverage]
    public class VTabScalingStub: List<IVTabRangeEntry>, IVTabScalingImporter
    {
        /// <summary>
        /// The mode starts at Value_to_Text; the setter accepts only that mode and Text_to_Value.
        /// </summary>
        private TransformationMode transformationMode = TransformationMode.Value_to_Text;

        public VTabScalingStub()
        {
            DefaultText = null;
            Factor = 1.0;
            Offset = 0.0;
        }

        public TransformationMode TransformationMode
        {
            get
            {
                return transformationMode;
            }

            set
            {
                // Any other mode throws ApplicationException and leaves the current mode
                // unchanged.
                if (value != TransformationMode.Value_to_Text &&
                    value != TransformationMode.Text_to_Value)
                    throw new ApplicationException("Unsupported transformation mode for VTab");
                transformationMode = value;
            }
        }

        public double Factor { get; set; }

        public double Offset { get; set; }

        public string DefaultText { get; set; }

        public IVTabRangeEntry CreateNewEntry()
        {
            // The entry starts as the range 0 to 0 with null text and is already in the table when
            // returned, so the caller fills in its fields afterwards.
            IVTabRangeEntry entry = new VTabRangeEntryStub(0.0, 0.0, null);
            Add(entry);
            return entry;
        }

        public int GetEntryCount()
        {
            return Count;
        }

        public IVTabRangeEntry GetEntry(int index)
        {
            // This uses the list indexer, so an index below 0 or not below GetEntryCount() throws
            // ArgumentOutOfRangeException.
            return this[index];
        }

        public string Comment { get; set; }

        public string Identifier { get; set; }

        public CompuVTabType TableType
        {
            get
            {
                // The value is fixed, whatever the entries or IsIntegerRange hold.
                return CompuVTabType.CONTINUE;
            }
        }

        public bool IsIntegerRange { get; set; }
    }

    [ExcludeFromCodeCoverage]
    class VTabRangeEntryStub : IVTabRangeEntry
    {
        public VTabRangeEntryStub(double minVal, double maxVal, string text)
        {
            this.DisplayText = text;
            this.SensorMin = minVal;
            this.SensorMax = maxVal;
        }

        public string DisplayText { get; set; }

        public double SensorMin { get; set; }

        public double SensorMax { get; set; }

        /// <summary>
        /// For example, (0, 5, "a") against (0, 3, "b") gives 1, because the lower bounds tie and 5
        /// &gt; 3. v must not be null, and when both bounds tie, this entry's DisplayText must be
        /// non-null for the final string comparison.
        /// </summary>
        public int CompareTo(IVTabRangeEntry v)
        {
            if (this.SensorMin < v.SensorMin)
            {
                return -1;
            }
            else if (this.SensorMin > v.SensorMin)
            {
                return 1;
            }

            if (this.SensorMax < v.SensorMax)
            {
                return -1;
            }
            else if (this.SensorMax > v.SensorMax)
            {
                return 1;
            }

            return this.DisplayText.CompareTo(v.DisplayText);
        }
    }
}
