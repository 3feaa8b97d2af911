/*
 * Describes one parameter of a diagnostic job: where it sits in a byte stream, its data type and
 * category, its limits and its raw byte value. Length and offset each keep one uint field reached
 * through two properties, a byte-sized one and a uint-sized one, so writing either property
 * changes what both report. IsPropertyEditable throws NotImplementedException for every name.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.Types;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    [ExcludeFromCodeCoverage]
    public class DiagnosticJobParameterStub : ParamObjectStub, IDiagnosticJobParameter
    {
        private string comment = string.Empty;
        private DataCategory dataCategory = DataCategory.DC_UDS_Byte;
        private DataType dataType = DataType.DT_Undefined;
        /// <summary>
        /// Shared by LengthInByteStream and LengthInByteStreamLong. offsetInByteStream is shared in
        /// the same way by the two offset properties.
        /// </summary>
        private uint lengthInByteStream = 0;
        private double maxValue = 0.0D;
        private double minValue = 0.0D;
        private uint offsetInByteStream = 0;
        private string subJobName = string.Empty;
        private Byte[] values = null;

        /// <summary>
        /// Parameters start read-only unless a caller sets this to false.
        /// </summary>
        public bool ReadOnly { get; set; } = true;

        public DiagnosticJobParameterStub()
        {
        }

        public string JobParameterKey { get; set; }

        public string Comment
        {
            get { return this.comment; }
            set { this.comment = value; }
        }

        public DataCategory DataCategory
        {
            get { return this.dataCategory; }
            set { this.dataCategory = value; }
        }

        public DataType DataType
        {
            get { return this.dataType; }
            set { this.dataType = value; }
        }

        public byte LengthInByteStream
        {
            // The cast keeps only the low 8 bits. After LengthInByteStreamLong = 300, this getter
            // returns 44 (300 − 256); the offset getter truncates the same way.
            get { return (byte)this.lengthInByteStream; }
            set { this.lengthInByteStream = value; }
        }

        public double MaxValue
        {
            get { return this.maxValue; }
            set { this.maxValue = value; }
        }

        public double MinValue
        {
            get { return this.minValue; }
            set { this.minValue = value; }
        }

        public byte OffsetInByteStream
        {
            get { return (byte)this.offsetInByteStream; }
            set { this.offsetInByteStream = value; }
        }

        /// <summary>
        /// Stores the array reference itself, in the same field the Value property uses, so later
        /// changes to the caller's array show through Value.
        /// </summary>
        public void SetParamValue(byte[] byteValues)
        {
            this.values = byteValues;
        }

        public string SubJobName
        {
            get { return this.subJobName; }
            set { this.subJobName = value; }
        }

        public byte[] Value
        {
            get { return this.values; }
            set { this.values = value; }
        }

        public uint LengthInByteStreamLong
        {
            get { return this.lengthInByteStream; }
            set { this.lengthInByteStream = value; }
        }

        public uint OffsetInByteStreamLong
        {
            get { return this.offsetInByteStream; }
            set { this.offsetInByteStream = value; }
        }

        public virtual bool IsPropertyEditable(string propertyType)
        {
            throw new NotImplementedException($"Unsupported Property: {propertyType}");
        }
    }
}
