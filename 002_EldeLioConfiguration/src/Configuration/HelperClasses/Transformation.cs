using System;
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Shared.Types;

namespace EldeLio.Configuration.HelperClasses
{
    #region abstract Transformation

    /// <summary>
    /// Base class for value transformations (unit conversion)
    /// </summary>
    [ExcludeFromCodeCoverage]
    public abstract class Transformation : ICloneable
    {
        #region fields

        /// <summary>
        /// Buffer offset in bytes
        /// </summary>
        protected int bufferOffset;

        /// <summary>
        /// format string for converted values
        /// </summary>
        protected string formatString;

        #endregion

        #region protected constructor

        /// <summary>
        /// protected constructor
        /// </summary>
        /// <param name="offset">Buffer offset in bytes</param>
        /// <param name="format">format string for converted values</param>
        protected Transformation(int offset, string format)
        {
            // The offset is not checked against any buffer. An offset that is negative or too
            // close to the end fails only when a value is read.
            this.bufferOffset = offset;
            this.formatString = format;
        }
        #endregion

        #region members

        /// <summary>
        /// Buffer offset in bytes
        /// </summary>
        public int BufferOffset
        {
            // Read-only after construction, and every read through GetRawValue(byte[]) and
            // GetDisplayValue(byte[], bool) uses it.
            get { return this.bufferOffset; }
        }

        /// <summary>
        /// format string for converted values
        /// </summary>
        public string FormatString
        {
            get { return this.formatString; }
            // The format may be changed after construction and applies to every later
            // GetDisplayValue call. The unscaled 64-bit classes ignore it.
            set { this.formatString = value; }
        }

        /// <summary>
        /// Get the converted value as string
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <param name="formatWithUnit">format value with dislay unit</param>
        /// <returns>converted value as string</returns>
        public virtual string GetDisplayValue(byte[] rawValueBuffer, bool formatWithUnit)
        {
            // formatWithUnit is not used at this level; subclasses that want a unit append it
            // themselves. The value is always read at bufferOffset, and the virtual
            // GetPhysicalValue(byte[], int) of the concrete class decides the width, signedness
            // and scaling of the read.
            return this.GetDisplayValue(this.GetPhysicalValue(rawValueBuffer, this.bufferOffset));
        }

        /// <summary>
        /// Get the converted value as string
        /// </summary>
        /// <param name="physicalValue">converted value (native type)</param>
        /// <returns>converted value as string</returns>
        public virtual string GetDisplayValue(double physicalValue)
        {
            // Formatting uses the current culture, so the decimal separator follows the machine
            // settings. A null or empty format string gives the general "G" format. Example: 60
            // with format "F2" gives "60.00" where the culture uses a point separator.
            return physicalValue.ToString(this.formatString);
        }

        /// <summary>
        /// Transformation mode
        /// </summary>
        /// <returns>Transformation mode</returns>
        public abstract TransformationMode TransformationMode { get; set; }
        #endregion

        #region abstract methods

        /// <summary>
        /// Get the converted value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <param name="offset">raw value offset</param>
        /// <returns>converted value (native type)</returns>
        public abstract double GetPhysicalValue(byte[] rawValueBuffer, int offset);

        /// <summary>
        /// Get the converted value (native type)
        /// </summary>
        /// <param name="rawValue">raw value</param>
        /// <returns>converted value (native type)</returns>
        public abstract double GetPhysicalValue(double rawValue);

        /// <summary>
        /// Get the converted value (native type)
        /// </summary>
        /// <param name="displayValue">converted value</param>
        /// <returns>converted value (native type)</returns>
        public abstract double GetPhysicalValue(string displayValue);

        /// <summary>
        /// Get the raw value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <returns>raw value (native type)</returns>
        public abstract double GetRawValue(byte[] rawValueBuffer);

        /// <summary>
        /// Get the raw value (native type)
        /// </summary>
        /// <param name="physicalValue">converted value</param>
        /// <returns>raw value (native type)</returns>
        public abstract double GetRawValue(double physicalValue);
        #endregion
        #region ICloneable Members

        /// <summary>
        /// Create a copy of the instance
        /// </summary>
        /// <returns>copy of the instance</returns>
        public virtual object Clone()
        {
            // The copy is shallow. For the factor-offset classes the fields are numbers and
            // strings, so this is a full independent copy. TransformationLinearize overrides this
            // to duplicate its table arrays.
            return this.MemberwiseClone();
        }
        #endregion
    }
    #endregion
    #region sub class TransformationFactorOffset

    /// <summary>
    /// Factor-Offset-transformation base class
    /// Values are converted using factor/offsets: 
    /// --> raw value: value from measurement grid
    /// --> physical value: (raw * factor) + offset
    /// </summary>
    [ExcludeFromCodeCoverage]
    public abstract class TransformationFactorOffset : Transformation
    {

        #region fields

        /// <summary>
        /// linearization factor
        /// </summary>
        protected double physicalFactor;

        /// <summary>
        /// linearization offset
        /// </summary>
        protected double physicalOffset;

        /// <summary>
        /// display (converted) value unit
        /// </summary>
        protected string displayUnit;
        #endregion

        #region constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="offset">Buffer offset in bytes</param>
        /// <param name="format">format string for converted values</param>
        /// <param name="physFactor">linearization factor</param>
        /// <param name="physOffset">linearization offset</param>
        /// <param name="unit">display (converted) value unit</param>
        protected TransformationFactorOffset(int offset, string format, double physFactor, double physOffset, string unit)
            : base(offset, format)
        {
            this.physicalFactor = physFactor;
            this.physicalOffset = physOffset;
            // For a null or empty unit, displayUnit stays null and nothing is appended when
            // displaying. Otherwise the leading space separates number and unit. Example: unit
            // "mV" and format "F2" display 60 as "60.00 mV".
            if (!String.IsNullOrEmpty(unit)) { this.displayUnit = " " + unit; }
        }
        #endregion

        #region members

        /// <summary>
        /// linearization factor
        /// </summary>
        public double PhysicalFactor
        {
            get { return this.physicalFactor; }
        }

        /// <summary>
        /// linearization offset
        /// </summary>
        public double PhysicalOffset
        {
            get { return this.physicalOffset; }
        }
        #endregion

        #region Convert

        /// <summary>
        /// Convert from raw value to physical value
        /// </summary>
        /// <param name="rawValue">Raw value</param>
        /// <returns>Physical value</returns>
        public override double GetPhysicalValue(double rawValue)
        {
            // Example: raw 100 with factor 0.5 and offset 10 gives 100 * 0.5 + 10 = 60.
            return (rawValue * this.physicalFactor) + this.physicalOffset;
        }

        /// <summary>
        /// Convert from display value (string) to physical value
        /// </summary>
        /// <param name="displayValue">Display value</param>
        /// <returns>Physical value</returns>
        public override double GetPhysicalValue(string displayValue)
        {
            double retVal;
            // The string is taken as the physical value directly, without reversing factor and
            // offset. It is parsed with the current culture, matching GetDisplayValue. A string
            // still carrying the unit suffix, a null or an empty string does not parse and yields
            // NaN.
            return Double.TryParse(displayValue, out retVal) ? retVal : Double.NaN;
        }

        /// <summary>
        /// Convert from physical value to raw value 
        /// </summary>
        /// <param name="physicalValue">physical value</param>
        /// <returns>Raw value</returns>
        public override double GetRawValue(double physicalValue)
        {
            // Inverse of GetPhysicalValue(double). Example: physical 60 with factor 0.5 and offset
            // 10 gives (60 - 10) / 0.5 = 100. A zero factor gives infinity or NaN rather than an
            // exception, because this is double arithmetic.
            return (physicalValue - this.physicalOffset) / this.physicalFactor;
        }
        /// <summary>
        /// Get the converted value as string (with unit)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <param name="formatWithUnit">
        /// Format display value with unit: 
        /// value = true: display value with unit
        /// value = false: display value without unit
        /// </param>
        /// <returns>converted value as string (with unit)</returns>
        public override string GetDisplayValue(byte[] rawValueBuffer, bool formatWithUnit)
        {
            if (formatWithUnit)
            {
                // The flag is handled here because the base method ignores it; the unit string
                // already starts with its separating space.
                return (String.Format("{0}{1}", base.GetDisplayValue(rawValueBuffer, true), this.displayUnit));
            }
            return base.GetDisplayValue(rawValueBuffer, false);
        }

        /// <summary>
        /// Transformation mode
        /// </summary>
        /// <returns>Transformation mode</returns>
        public override TransformationMode TransformationMode
        {
            get { return TransformationMode.FactorOffset; }
            // The mode is fixed by the class, so assigned values are discarded without error.
            set { }
        }

        /// <summary>
        /// Check for equality of two transformations
        /// </summary>
        /// <param name="obj">other object to check.</param>
        /// <returns>true if equal; false otherwise</returns>
        public override bool Equals(object obj)
        {
            if (obj == null) { return false; }
            TransformationFactorOffset compare = obj as TransformationFactorOffset;
            if (compare == null) { return false; }
            // Equality covers only factor and offset. Buffer offset, format string, unit and
            // concrete class are ignored, so for example an Int8 and a Float64 transformation with
            // equal factor and offset compare equal. The comparisons are exact, so a NaN factor or
            // offset never compares equal.
            return ((this.physicalFactor == compare.PhysicalFactor) && (this.physicalOffset == compare.PhysicalOffset));
        }

        /// <summary>
        /// Get hash code for transformation
        /// </summary>
        /// <returns>Hash code for transformation</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion
    }
    #endregion
    #region implementing classes: TransformationFactorOffset

    #region B

    /// <summary>
    /// Factor-Offset transformation for raw values of type Bit8
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TransformationFactorOffsetBit : TransformationFactorOffset
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="offset">Buffer offset in bytes</param>
        /// <param name="format">format string for converted values</param>
        /// <param name="physFactor">linearization factor</param>
        /// <param name="physOffset">linearization offset</param>
        /// <param name="unit">display (converted) value unit</param>
        public TransformationFactorOffsetBit(int offset, string format, double physFactor, double physOffset, string unit)
            : base(offset, format, physFactor, physOffset, unit) { }

        /// <summary>
        /// Get the converted value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <param name="offset">raw value offset</param>
        /// <returns>converted value (native type)</returns>
        public override double GetPhysicalValue(byte[] rawValueBuffer, int offset)
        {
            // The whole byte is read as an unsigned value 0..255 with no bit masking. The
            // caller-supplied offset is used here, while GetRawValue(byte[]) reads at
            // bufferOffset.
            return (rawValueBuffer[offset] * this.PhysicalFactor) + this.PhysicalOffset;
        }

        /// <summary>
        /// Get the raw value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <returns>raw value (native type)</returns>
        public override double GetRawValue(byte[] rawValueBuffer)
        {
            // The raw value is returned unscaled. GetRawValue(double), by contrast, undoes factor
            // and offset from a physical value.
            return rawValueBuffer[this.bufferOffset];
        }
    }
    #endregion
    #region 8

    /// <summary>
    /// Factor-Offset transformation for raw values of type Int8
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TransformationFactorOffsetInt8 : TransformationFactorOffset
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="offset">Buffer offset in bytes</param>
        /// <param name="format">format string for converted values</param>
        /// <param name="physFactor">linearization factor</param>
        /// <param name="physOffset">linearization offset</param>
        /// <param name="unit">display (converted) value unit</param>
        public TransformationFactorOffsetInt8(int offset, string format, double physFactor, double physOffset, string unit)
            : base(offset, format, physFactor, physOffset, unit) { }

        /// <summary>
        /// Get the converted value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <param name="offset">raw value offset</param>
        /// <returns>converted value (native type)</returns>
        public override double GetPhysicalValue(byte[] rawValueBuffer, int offset)
        {
            // The cast reinterprets the byte as signed two's complement. Example: byte 200 becomes
            // -56 and byte 255 becomes -1.
            return ((sbyte)rawValueBuffer[offset] * this.PhysicalFactor) + this.PhysicalOffset;
        }

        /// <summary>
        /// Get the raw value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <returns>raw value (native type)</returns>
        public override double GetRawValue(byte[] rawValueBuffer)
        {
            return (sbyte)rawValueBuffer[this.bufferOffset];
        }
    }

    /// <summary>
    /// Factor-Offset transformation for raw values of type UInt8
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TransformationFactorOffsetUInt8 : TransformationFactorOffset
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="offset">Buffer offset in bytes</param>
        /// <param name="format">format string for converted values</param>
        /// <param name="physFactor">linearization factor</param>
        /// <param name="physOffset">linearization offset</param>
        /// <param name="unit">display (converted) value unit</param>
        public TransformationFactorOffsetUInt8(int offset, string format, double physFactor, double physOffset, string unit)
            : base(offset, format, physFactor, physOffset, unit) { }

        /// <summary>
        /// Get the converted value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <param name="offset">raw value offset</param>
        /// <returns>converted value (native type)</returns>
        public override double GetPhysicalValue(byte[] rawValueBuffer, int offset)
        {
            return (rawValueBuffer[offset] * this.PhysicalFactor) + this.PhysicalOffset;
        }

        /// <summary>
        /// Get the raw value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <returns>raw value (native type)</returns>
        public override double GetRawValue(byte[] rawValueBuffer)
        {
            return rawValueBuffer[this.bufferOffset];
        }
    }
    #endregion
    #region 16

    /// <summary>
    /// Factor-Offset transformation for raw values of type Int16
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TransformationFactorOffsetInt16 : TransformationFactorOffset
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="offset">Buffer offset in bytes</param>
        /// <param name="format">format string for converted values</param>
        /// <param name="physFactor">linearization factor</param>
        /// <param name="physOffset">linearization offset</param>
        /// <param name="unit">display (converted) value unit</param>
        public TransformationFactorOffsetInt16(int offset, string format, double physFactor, double physOffset, string unit)
            : base(offset, format, physFactor, physOffset, unit) { }

        /// <summary>
        /// Get the converted value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <param name="offset">raw value offset</param>
        /// <returns>converted value (native type)</returns>
        public override double GetPhysicalValue(byte[] rawValueBuffer, int offset)
        {
            // BitConverter reads the bytes at offset and offset + 1 in the machine's byte order
            // (BitConverter.IsLittleEndian). It throws ArgumentException when fewer than two bytes
            // remain after offset and ArgumentNullException for a null buffer.
            return (BitConverter.ToInt16(rawValueBuffer, offset) * this.PhysicalFactor) + this.PhysicalOffset;
        }

        /// <summary>
        /// Get the raw value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <returns>raw value (native type)</returns>
        public override double GetRawValue(byte[] rawValueBuffer)
        {
            // Returns the buffer value unscaled; reads at bufferOffset, not at a caller-supplied
            // offset.
            return BitConverter.ToInt16(rawValueBuffer, this.bufferOffset);
        }
    }

    /// <summary>
    /// Factor-Offset transformation for raw values of type UInt16
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TransformationFactorOffsetUInt16 : TransformationFactorOffset
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="offset">Buffer offset in bytes</param>
        /// <param name="format">format string for converted values</param>
        /// <param name="physFactor">linearization factor</param>
        /// <param name="physOffset">linearization offset</param>
        /// <param name="unit">display (converted) value unit</param>
        public TransformationFactorOffsetUInt16(int offset, string format, double physFactor, double physOffset, string unit)
            : base(offset, format, physFactor, physOffset, unit) { }

        /// <summary>
        /// Get the converted value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <param name="offset">raw value offset</param>
        /// <returns>converted value (native type)</returns>
        public override double GetPhysicalValue(byte[] rawValueBuffer, int offset)
        {
            return (BitConverter.ToUInt16(rawValueBuffer, offset) * this.PhysicalFactor) + this.PhysicalOffset;
        }

        /// <summary>
        /// Get the raw value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <returns>raw value (native type)</returns>
        public override double GetRawValue(byte[] rawValueBuffer)
        {
            return BitConverter.ToUInt16(rawValueBuffer, this.bufferOffset);
        }
    }
    #endregion
    #region 32

    /// <summary>
    /// Factor-Offset transformation for raw values of type Int32
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TransformationFactorOffsetInt32 : TransformationFactorOffset
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="offset">Buffer offset in bytes</param>
        /// <param name="format">format string for converted values</param>
        /// <param name="physFactor">linearization factor</param>
        /// <param name="physOffset">linearization offset</param>
        /// <param name="unit">display (converted) value unit</param>
        public TransformationFactorOffsetInt32(int offset, string format, double physFactor, double physOffset, string unit)
            : base(offset, format, physFactor, physOffset, unit) { }

        /// <summary>
        /// Get the converted value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <param name="offset">raw value offset</param>
        /// <returns>converted value (native type)</returns>
        public override double GetPhysicalValue(byte[] rawValueBuffer, int offset)
        {
            // Reads four bytes in machine byte order; every Int32 converts to double exactly.
            return (BitConverter.ToInt32(rawValueBuffer, offset) * this.PhysicalFactor) + this.PhysicalOffset;
        }

        /// <summary>
        /// Get the raw value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <returns>raw value (native type)</returns>
        public override double GetRawValue(byte[] rawValueBuffer)
        {
            return BitConverter.ToInt32(rawValueBuffer, this.bufferOffset);
        }
    }

    /// <summary>
    /// Factor-Offset transformation for raw values of type UInt32
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TransformationFactorOffsetUInt32 : TransformationFactorOffset
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="offset">Buffer offset in bytes</param>
        /// <param name="format">format string for converted values</param>
        /// <param name="physFactor">linearization factor</param>
        /// <param name="physOffset">linearization offset</param>
        /// <param name="unit">display (converted) value unit</param>
        public TransformationFactorOffsetUInt32(int offset, string format, double physFactor, double physOffset, string unit)
            : base(offset, format, physFactor, physOffset, unit) { }

        /// <summary>
        /// Get the converted value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <param name="offset">raw value offset</param>
        /// <returns>converted value (native type)</returns>
        public override double GetPhysicalValue(byte[] rawValueBuffer, int offset)
        {
            return (BitConverter.ToUInt32(rawValueBuffer, offset) * this.PhysicalFactor) + this.PhysicalOffset;
        }

        /// <summary>
        /// Get the raw value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <returns>raw value (native type)</returns>
        public override double GetRawValue(byte[] rawValueBuffer)
        {
            return BitConverter.ToUInt32(rawValueBuffer, this.bufferOffset);
        }
    }
    #endregion
    #region 64

    /// <summary>
    /// Factor-Offset transformation for raw values of type Int64
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TransformationFactorOffsetInt64 : TransformationFactorOffset
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="offset">Buffer offset in bytes</param>
        /// <param name="format">format string for converted values</param>
        /// <param name="physFactor">linearization factor</param>
        /// <param name="physOffset">linearization offset</param>
        /// <param name="unit">display (converted) value unit</param>
        public TransformationFactorOffsetInt64(int offset, string format, double physFactor, double physOffset, string unit)
            : base(offset, format, physFactor, physOffset, unit) { }

        /// <summary>
        /// Get the converted value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <param name="offset">raw value offset</param>
        /// <returns>converted value (native type)</returns>
        public override double GetPhysicalValue(byte[] rawValueBuffer, int offset)
        {
            // Int64 values beyond 2^53 lose precision in double. Example: 9007199254740993 becomes
            // 9007199254740992 before scaling.
            return (BitConverter.ToInt64(rawValueBuffer, offset) * this.PhysicalFactor) + this.PhysicalOffset;
        }

        /// <summary>
        /// Get the raw value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <returns>raw value (native type)</returns>
        public override double GetRawValue(byte[] rawValueBuffer)
        {
            return BitConverter.ToInt64(rawValueBuffer, this.bufferOffset);
        }
    }

    /// <summary>
    /// Factor-Offset transformation for raw values of type UInt64
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TransformationFactorOffsetUInt64 : TransformationFactorOffset
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="offset">Buffer offset in bytes</param>
        /// <param name="format">format string for converted values</param>
        /// <param name="physFactor">linearization factor</param>
        /// <param name="physOffset">linearization offset</param>
        /// <param name="unit">display (converted) value unit</param>
        public TransformationFactorOffsetUInt64(int offset, string format, double physFactor, double physOffset, string unit)
            : base(offset, format, physFactor, physOffset, unit) { }

        /// <summary>
        /// Get the converted value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <param name="offset">raw value offset</param>
        /// <returns>converted value (native type)</returns>
        public override double GetPhysicalValue(byte[] rawValueBuffer, int offset)
        {
            // UInt64 values beyond 2^53 lose precision when converted to double, just as in the
            // Int64 class.
            return (BitConverter.ToUInt64(rawValueBuffer, offset) * this.PhysicalFactor) + this.PhysicalOffset;
        }

        /// <summary>
        /// Get the raw value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <returns>raw value (native type)</returns>
        public override double GetRawValue(byte[] rawValueBuffer)
        {
            return BitConverter.ToUInt64(rawValueBuffer, this.bufferOffset);
        }
    }

    /// <summary>
    /// Factor-Offset transformation for raw values of type Int64 / unscaled calculation
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TransformationFactorOffsetInt64Unscaled : TransformationFactorOffset
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="offset">Buffer offset in bytes</param>
        /// <param name="format">format string for converted values</param>
        /// <param name="physFactor">linearization factor</param>
        /// <param name="physOffset">linearization offset</param>
        /// <param name="unit">display (converted) value unit</param>
        public TransformationFactorOffsetInt64Unscaled(int offset, string format, double physFactor, double physOffset, string unit)
            : base(offset, format, physFactor, physOffset, unit) { }

        /// <summary>
        /// Get the converted value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <param name="offset">raw value offset</param>
        /// <returns>converted value (native type)</returns>
        public override double GetPhysicalValue(byte[] rawValueBuffer, int offset)
        {
            // Factor and offset are not applied on this path. The inherited
            // GetPhysicalValue(double) and GetRawValue(double) still apply them, so those two
            // agree with this reading only when the factor is 1 and the offset 0.
            return (BitConverter.ToInt64(rawValueBuffer, offset));
        }

        /// <summary>
        /// Get the raw value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <returns>raw value (native type)</returns>
        public override double GetRawValue(byte[] rawValueBuffer)
        {
            return BitConverter.ToInt64(rawValueBuffer, this.bufferOffset);
        }

        /// <summary>
        /// no conversion at all
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <param name="formatWithUnit">not used</param>
        /// <returns>without any conversoin</returns>
        public override string GetDisplayValue(byte[] rawValueBuffer, bool formatWithUnit)
        {
            // The integer is formatted directly, so all 64 bits appear exactly, without the
            // rounding a double would introduce. Format string, unit and formatWithUnit are
            // ignored, and the read is always at bufferOffset.
            return BitConverter.ToInt64(rawValueBuffer, this.bufferOffset).ToString();
        }
    }

    /// <summary>
    /// Factor-Offset transformation for raw values of type UInt64 / unscaled
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TransformationFactorOffsetUInt64Unscaled : TransformationFactorOffset
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="offset">Buffer offset in bytes</param>
        /// <param name="format">format string for converted values</param>
        /// <param name="physFactor">linearization factor</param>
        /// <param name="physOffset">linearization offset</param>
        /// <param name="unit">display (converted) value unit</param>
        public TransformationFactorOffsetUInt64Unscaled(int offset, string format, double physFactor, double physOffset, string unit)
            : base(offset, format, physFactor, physOffset, unit) { }

        /// <summary>
        /// Get the converted value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <param name="offset">raw value offset</param>
        /// <returns>converted value (native type)</returns>
        public override double GetPhysicalValue(byte[] rawValueBuffer, int offset)
        {
            // Factor and offset are not applied on this path, while the inherited
            // GetPhysicalValue(double) and GetRawValue(double) still apply them.
            return (BitConverter.ToUInt64(rawValueBuffer, offset));
        }

        /// <summary>
        /// Get the raw value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <returns>raw value (native type)</returns>
        public override double GetRawValue(byte[] rawValueBuffer)
        {
            return BitConverter.ToUInt64(rawValueBuffer, this.bufferOffset);
        }

        /// <summary>
        /// no conversion at all
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <param name="formatWithUnit">not used</param>
        /// <returns>without any conversoin</returns>
        public override string GetDisplayValue(byte[] rawValueBuffer, bool formatWithUnit)
        {
            // The integer is formatted directly with full 64-bit precision. Format string, unit
            // and formatWithUnit are ignored, and the read is always at bufferOffset.
            return BitConverter.ToUInt64(rawValueBuffer, this.bufferOffset).ToString();
        }
    }
    #endregion
    #region float

    /// <summary>
    /// Factor-Offset transformation for raw values of type Float32
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TransformationFactorOffsetFloat32 : TransformationFactorOffset
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="offset">Buffer offset in bytes</param>
        /// <param name="format">format string for converted values</param>
        /// <param name="physFactor">linearization factor</param>
        /// <param name="physOffset">linearization offset</param>
        /// <param name="unit">display (converted) value unit</param>
        public TransformationFactorOffsetFloat32(int offset, string format, double physFactor, double physOffset, string unit)
            : base(offset, format, physFactor, physOffset, unit) { }

        /// <summary>
        /// Get the converted value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <param name="offset">raw value offset</param>
        /// <returns>converted value (native type)</returns>
        public override double GetPhysicalValue(byte[] rawValueBuffer, int offset)
        {
            // Reads four bytes as a single in machine byte order. Widening to double is exact, but
            // it carries the float's own rounding. Example: 0.1f becomes 0.100000001490116… NaN
            // and infinity pass through scaling unchanged.
            return (BitConverter.ToSingle(rawValueBuffer, offset) * this.PhysicalFactor) + this.PhysicalOffset;
        }

        /// <summary>
        /// Get the raw value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <returns>raw value (native type)</returns>
        public override double GetRawValue(byte[] rawValueBuffer)
        {
            return BitConverter.ToSingle(rawValueBuffer, this.bufferOffset);
        }
    }

    /// <summary>
    /// Factor-Offset transformation for raw values of type Float64
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TransformationFactorOffsetFloat64 : TransformationFactorOffset
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="offset">Buffer offset in bytes</param>
        /// <param name="format">format string for converted values</param>
        /// <param name="physFactor">linearization factor</param>
        /// <param name="physOffset">linearization offset</param>
        /// <param name="unit">display (converted) value unit</param>
        public TransformationFactorOffsetFloat64(int offset, string format, double physFactor, double physOffset, string unit)
            : base(offset, format, physFactor, physOffset, unit) { }

        /// <summary>
        /// Get the converted value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <param name="offset">raw value offset</param>
        /// <returns>converted value (native type)</returns>
        public override double GetPhysicalValue(byte[] rawValueBuffer, int offset)
        {
            // Reads eight bytes in machine byte order. NaN or infinity in the buffer stays NaN or
            // infinity after scaling.
            return (BitConverter.ToDouble(rawValueBuffer, offset) * this.PhysicalFactor) + this.PhysicalOffset;
        }

        /// <summary>
        /// Get the raw value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <returns>raw value (native type)</returns>
        public override double GetRawValue(byte[] rawValueBuffer)
        {
            return BitConverter.ToDouble(rawValueBuffer, this.bufferOffset);
        }
    }
    #endregion

    /// <summary>
    /// Factor-Offset transformation for raw values of type Float64
    /// without format string and unit
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TransformationFactorOffsetNumeric : TransformationFactorOffset
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TransformationFactorOffsetNumeric(double physFactor, double physOffset)
            : base(0, String.Empty, physFactor, physOffset, String.Empty) { }

        /// <summary>
        /// Get the converted value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <param name="offset">raw value offset</param>
        /// <returns>converted value (native type)</returns>
        public override double GetPhysicalValue(byte[] rawValueBuffer, int offset)
        {
            // Reads an eight-byte double and scales it through GetPhysicalValue(double). The
            // constructor fixes bufferOffset at 0, an empty format (general "G" output) and no
            // unit, so displayed values carry no unit suffix.
            return this.GetPhysicalValue(BitConverter.ToDouble(rawValueBuffer, offset));
        }

        /// <summary>
        /// Get the raw value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <returns>raw value (native type)</returns>
        public override double GetRawValue(byte[] rawValueBuffer)
        {
            return BitConverter.ToDouble(rawValueBuffer, this.bufferOffset);
        }
    }
    #endregion

    #region abstract class TransformationLinearize

    /// <summary>
    /// Linearization transformation base class
    /// Values are converted using a linearization table: 
    /// --> raw value: value from measurement grid
    /// --> sensor value: (raw * factor) + offset
    /// --> phys value: linearization with interpolation (Sensor value --> Physical Value)
    /// </summary>
    [ExcludeFromCodeCoverage]
    public abstract class TransformationLinearize : Transformation
    {
        /// <summary>
        /// display (converted) value unit
        /// </summary>
        protected string displayUnit;

        /// <summary>
        /// linearization table (sensor values)
        /// </summary>
        protected double[] sensorValues;

        /// <summary>
        /// linearization table (physical values)
        /// </summary>
        protected double[] physicalValues;

        /// <summary>
        /// sensor factor
        /// </summary>
        protected double sensorFactor;

        /// <summary>
        /// sensor offset
        /// </summary>
        protected double sensorOffset;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="offset">Buffer offset in bytes</param>
        /// <param name="format">format string for converted values</param>
        /// <param name="sensValues">linearization table: scaled values</param>
        /// <param name="physValues">linearization table: physical values</param>
        /// <param name="sensFactor">sensor factor</param>
        /// <param name="sensOffset">sensor offset</param>
        /// <param name="unit">display (converted) value unit</param>
        protected TransformationLinearize(int offset, string format, double[] sensValues, double[] physValues, double sensFactor, double sensOffset, string unit)
            : base(offset, format)
        {
            // The tables are kept by reference, not copied, so later changes the caller makes to
            // these arrays change this transformation. The conversions expect a non-empty,
            // ascending sensor table and a physical table at least as long as it.
            this.sensorValues = sensValues;
            this.physicalValues = physValues;
            this.sensorFactor = sensFactor;
            this.sensorOffset = sensOffset;
            if (!String.IsNullOrEmpty(unit)) { this.displayUnit = " " + unit; }
        }

        /// <summary>
        /// Create a copy of the instance
        /// </summary>
        /// <returns>copy of the instance</returns>
        public override object Clone()
        {
            // MemberwiseClone copies only the array references. Cloning both tables here keeps the
            // copy's tables independent of the original, so editing one instance's table never
            // changes the other. A null table throws NullReferenceException at this point.
            TransformationLinearize retVal = (TransformationLinearize)base.Clone();
            retVal.sensorValues = (double[])this.sensorValues.Clone();
            retVal.physicalValues = (double[])this.physicalValues.Clone();
            return (retVal);
        }

        /// <summary>
        /// sensor factor
        /// </summary>
        public double SensorFactor
        {
            get { return this.sensorFactor; }
        }

        /// <summary>
        /// sensor offset
        /// </summary>
        public double SensorOffset
        {
            get { return this.sensorOffset; }
        }

        /// <summary>
        /// linearization table: scaled values
        /// </summary>
        public double[] InterpolationTableSensorValues
        {
            // Returns the live table, not a copy. Writing into it changes the conversions of this
            // instance and of anything else holding the same array.
            get { return this.sensorValues; }
        }

        /// <summary>
        /// linearization table: physical values
        /// </summary>
        public double[] InterpolationTablePhysicalValues
        {
            // Returns the live table, not a copy, with the same effect as
            // InterpolationTableSensorValues when written to.
            get { return this.physicalValues; }
        }

        /// <summary>
        /// Transformation mode
        /// </summary>
        /// <returns>Transformation mode</returns>
        public override TransformationMode TransformationMode
        {
            get { return TransformationMode.Linearize; }
            // The mode is fixed by the class, so assigned values are discarded without error.
            set { }
        }

        /// <summary>
        /// Check for equality of two transformations
        /// </summary>
        /// <param name="obj">other object to check.</param>
        /// <returns>true if equal; false otherwise</returns>
        public override bool Equals(object obj)
        {
            if (obj == null) { return false; }
            TransformationLinearize compare = obj as TransformationLinearize;
            if (compare == null) { return false; }
            // Equality covers only the sensor factor, sensor offset and both tables. Buffer
            // offset, format string, unit and concrete class are ignored, so for example an Int16
            // and a UInt16 linearization with equal tables compare equal. All comparisons are
            // exact double comparisons, so a NaN in any of them makes the instances unequal.
            if ((this.sensorFactor != compare.SensorFactor) || (this.sensorOffset != compare.SensorOffset)) { return false; }
            // Comparing lengths first ensures the loops below never index past the end of the
            // other instance's arrays.
            if ((this.sensorValues.Length != compare.sensorValues.Length) || (this.physicalValues.Length != compare.physicalValues.Length)) { return false; }
            for (int i = 0; i < this.sensorValues.Length; i++)
            {
                if (this.sensorValues[i] != compare.InterpolationTableSensorValues[i]) { return false; }
            }
            for (int i = 0; i < this.physicalValues.Length; i++)
            {
                if (this.physicalValues[i] != compare.InterpolationTablePhysicalValues[i]) { return false; }
            }
            return true;
        }

        /// <summary>
        /// Get hash code for transformation
        /// </summary>
        /// <returns>Hash code for transformation</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #region Convert

        /// <summary>
        /// Get the linearized (Physical) value for a SensorValue
        /// </summary>
        /// <param name="sensorValue">Sensor value</param>
        /// <returns>Physical value</returns>
        protected double GetLinearizedValue(double sensorValue)
        {
            // NaN must be caught first. Every comparison with NaN is false, so without this check
            // a NaN sensor value would pass the lower clamp and the whole loop and come back as
            // the last physical value, which looks like a valid reading.
            if (double.IsNaN(sensorValue)) { return double.NaN; }
            // Sensor values at or below the first table point are clamped to the first physical
            // value, so there is no extrapolation below the table. An empty sensor table throws
            // IndexOutOfRangeException here, and a null table throws NullReferenceException.
            if (sensorValue <= this.sensorValues[0]) { return this.physicalValues[0]; }
            for (int i = 1; i < this.sensorValues.Length; i++)
            {
                // The first table entry at or above the sensor value closes the segment. The
                // previous entry either failed this test or is entry 0, which the clamp above
                // already passed. So sensorValues[i - 1] is strictly below the sensor value here,
                // and the divisor below is never zero, even when the table holds duplicate sensor
                // entries. The search assumes sensorValues is ascending; with an unsorted table
                // the first entry that qualifies is used. physicalValues must be at least as long
                // as sensorValues, or indexing throws IndexOutOfRangeException.
                if (this.sensorValues[i] >= sensorValue)
                {
                    // Linear interpolation between the two neighbouring table points. Example with
                    // sensor {0, 10, 20} and physical {0, 100, 400}: a sensor value of 15 stops at
                    // i = 2 and gives (400 - 100) / (20 - 10) * (15 - 10) + 100 = 250.
                    return ((this.physicalValues[i] - this.physicalValues[i - 1]) / (this.sensorValues[i] - this.sensorValues[i - 1]) * (sensorValue - this.sensorValues[i - 1]) + this.physicalValues[i - 1]);
                }
            }
            // Sensor values above the last sensor point are clamped to the last physical value,
            // taken from the end of the physical table. In the example table, any sensor value
            // above 20 gives 400.
            return this.physicalValues[this.physicalValues.Length - 1];
        }

        /// <summary>
        /// Convert from raw value to physical value
        /// </summary>
        /// <param name="rawValue">Raw value</param>
        /// <returns>Physical value</returns>
        public override double GetPhysicalValue(double rawValue)
        {
            // Two steps: raw to sensor value by factor and offset, then the table lookup from
            // sensor to physical value. Example: raw 3, sensor factor 5, sensor offset 0 gives
            // sensor value 15, which maps to 250 with the table {0, 10, 20} / {0, 100, 400}.
            return this.GetLinearizedValue(rawValue * this.sensorFactor + this.sensorOffset);
        }

        /// <summary>
        /// Convert from display value (string) to physical value
        /// </summary>
        /// <param name="displayValue">Display value</param>
        /// <returns>Physical value</returns>
        public override double GetPhysicalValue(string displayValue)
        {
            double retVal;
            // The string is taken as the physical value itself, with no table lookup and no
            // scaling. It is parsed with the current culture, the same culture GetDisplayValue
            // formats with, so the number part of a displayed value round-trips within one
            // culture. A string that still carries the unit suffix, a null or an empty string does
            // not parse and yields NaN.
            return Double.TryParse(displayValue, out retVal) ? retVal : Double.NaN;
        }

        /// <summary>
        /// Get the converted value as string (with unit)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <param name="formatWithUnit">
        /// Format display value with unit: 
        /// value = true: display value with unit
        /// value = false: display value without unit
        /// </param>
        /// <returns>converted value as string (with unit)</returns>
        public override string GetDisplayValue(byte[] rawValueBuffer, bool formatWithUnit)
        {
            if (formatWithUnit)
            {
                // When no unit was given, displayUnit is null and String.Format renders it as
                // nothing, so no trailing space appears.
                return (String.Format("{0}{1}", base.GetDisplayValue(rawValueBuffer, true), this.displayUnit));
            }
            return base.GetDisplayValue(rawValueBuffer, false);
        }

        /// <summary>
        /// Get sensor value for physical value (matrix search)
        /// </summary>
        /// <param name="physicalValue">Physical value</param>
        /// <returns>Sensor value</returns>
        protected double GetSensorValue(double physicalValue)
        {
            //findMeasurementValue:
            //RETURN invMeasurementValue = (E[j] - E[j-1]) / (P[j] - P[j-1]) * (physval - P[j-1]) + E[j-1]
            //  if a) P[j-1] >= physval & b) P[j] <= physval 
            //  or a) P[j-1] <= physval & b) P[j] >= physval 
            //  --> j is first element in physical values array applying these conditions; always >= 1
            //no matching element: NaN

            for (int j = 1; j < this.physicalValues.Length; j++)
            {
                // The physical table may rise or fall, so each segment is tested both as falling
                // (this branch) and as rising (the next branch). The first segment that contains
                // the value wins. With a non-monotonic table that is the lowest-index match, even
                // if later segments also contain it. Unlike the forward lookup there is no
                // clamping here. Values outside every segment, a NaN input, and tables with fewer
                // than two entries all fall through to the NaN at the end.
                if ((this.physicalValues[j - 1] >= physicalValue) && (this.physicalValues[j] <= physicalValue))
                {
                    // When physicalValues[j - 1] and physicalValues[j] are equal and both equal
                    // the value, this branch matches a flat segment. The divisor is then zero and
                    // the result is NaN instead of a sensor value.
                    return ((this.sensorValues[j] - this.sensorValues[j - 1]) / (this.physicalValues[j] - this.physicalValues[j - 1]) * (physicalValue - this.physicalValues[j - 1]) + this.sensorValues[j - 1]);
                }
                else if ((this.physicalValues[j - 1] <= physicalValue) && (this.physicalValues[j] >= physicalValue))
                {
                    // Example with sensor {0, 10, 20} and physical {0, 100, 400}: 250 first fits
                    // the rising segment j = 2 and gives (20 - 10) / (400 - 100) * (250 - 100) +
                    // 10 = 15, the inverse of the forward example.
                    return ((this.sensorValues[j] - this.sensorValues[j - 1]) / (this.physicalValues[j] - this.physicalValues[j - 1]) * (physicalValue - this.physicalValues[j - 1]) + this.sensorValues[j - 1]);
                }
            }
            // No segment contains the value, the table has fewer than two entries, or the input is
            // NaN.
            return (Double.NaN);
        }


        /// <summary>
        /// Convert from physical value to raw value 
        /// </summary>
        /// <param name="physicalValue">physical value</param>
        /// <returns>Raw value</returns>
        public override double GetRawValue(double physicalValue)
        {
            double val = this.GetSensorValue(physicalValue);
            // A NaN from the lookup is returned unchanged before the sensor scaling is undone.
            // Otherwise the result is the inverse of rawValue * sensorFactor + sensorOffset.
            // Example: sensor value 15 with sensor factor 5 and offset 0 gives (15 - 0) / 5 = 3. A
            // zero sensor factor gives infinity or NaN rather than an exception, because this is
            // double arithmetic.
            return double.IsNaN(val) ? double.NaN : (val - this.sensorOffset) / this.sensorFactor;
        }
        #endregion
    }
    #endregion
    #region implementing classes: TransformationLinearize

    #region B

    /// <summary>
    /// Linearization transformation for raw values of type Bit8
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TransformationLinearizeBit : TransformationLinearize
    {

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="offset">Buffer offset in bytes</param>
        /// <param name="format">format string for converted values</param>
        /// <param name="sensValues">linearization table: scaled values</param>
        /// <param name="physValues">linearization table: physical values</param>
        /// <param name="sensFactor">sensor factor</param>
        /// <param name="sensOffset">sensor offset</param>
        /// <param name="unit">display (converted) value unit</param>
        public TransformationLinearizeBit(int offset, string format, double[] sensValues, double[] physValues, double sensFactor, double sensOffset, string unit)
            : base(offset, format, sensValues, physValues, sensFactor, sensOffset, unit) { }

        /// <summary>
        /// Get the converted value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <param name="offset">raw value offset</param>
        /// <returns>converted value (native type)</returns>
        public override double GetPhysicalValue(byte[] rawValueBuffer, int offset)
        {
            // The whole byte is read as an unsigned value 0..255 with no bit masking, then scaled
            // to a sensor value and looked up in the table.
            return this.GetLinearizedValue(rawValueBuffer[offset] * this.SensorFactor + this.SensorOffset);
        }

        /// <summary>
        /// Get the raw value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <returns>raw value (native type)</returns>
        public override double GetRawValue(byte[] rawValueBuffer)
        {
            // The raw value is returned unscaled and without table lookup.
            return rawValueBuffer[this.bufferOffset];
        }
    }
    #endregion
    #region 8

    /// <summary>
    /// Linearization transformation for raw values of type Int8
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TransformationLinearizeInt8 : TransformationLinearize
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="offset">Buffer offset in bytes</param>
        /// <param name="format">format string for converted values</param>
        /// <param name="sensValues">linearization table: scaled values</param>
        /// <param name="physValues">linearization table: physical values</param>
        /// <param name="sensFactor">sensor factor</param>
        /// <param name="sensOffset">sensor offset</param>
        /// <param name="unit">display (converted) value unit</param>
        public TransformationLinearizeInt8(int offset, string format, double[] sensValues, double[] physValues, double sensFactor, double sensOffset, string unit)
            : base(offset, format, sensValues, physValues, sensFactor, sensOffset, unit) { }

        /// <summary>
        /// Get the converted value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <param name="offset">raw value offset</param>
        /// <returns>converted value (native type)</returns>
        public override double GetPhysicalValue(byte[] rawValueBuffer, int offset)
        {
            // The cast reinterprets the byte as signed. Example: byte 200 becomes -56 before the
            // sensor factor and offset are applied.
            return this.GetLinearizedValue((sbyte)rawValueBuffer[offset] * this.SensorFactor + this.SensorOffset);
        }

        /// <summary>
        /// Get the raw value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <returns>raw value (native type)</returns>
        public override double GetRawValue(byte[] rawValueBuffer)
        {
            return (sbyte)rawValueBuffer[this.bufferOffset];
        }
    }

    /// <summary>
    /// Linearization transformation for raw values of type UInt8
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TransformationLinearizeUInt8 : TransformationLinearize
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="offset">Buffer offset in bytes</param>
        /// <param name="format">format string for converted values</param>
        /// <param name="sensValues">linearization table: scaled values</param>
        /// <param name="physValues">linearization table: physical values</param>
        /// <param name="sensFactor">sensor factor</param>
        /// <param name="sensOffset">sensor offset</param>
        /// <param name="unit">display (converted) value unit</param>
        public TransformationLinearizeUInt8(int offset, string format, double[] sensValues, double[] physValues, double sensFactor, double sensOffset, string unit)
            : base(offset, format, sensValues, physValues, sensFactor, sensOffset, unit) { }

        /// <summary>
        /// Get the converted value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <param name="offset">raw value offset</param>
        /// <returns>converted value (native type)</returns>
        public override double GetPhysicalValue(byte[] rawValueBuffer, int offset)
        {
            return this.GetLinearizedValue(rawValueBuffer[offset] * this.SensorFactor + this.SensorOffset);
        }

        /// <summary>
        /// Get the raw value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <returns>raw value (native type)</returns>
        public override double GetRawValue(byte[] rawValueBuffer)
        {
            return rawValueBuffer[this.bufferOffset];
        }
    }
    #endregion
    #region 16

    /// <summary>
    /// Linearization transformation for raw values of type Int16
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TransformationLinearizeInt16 : TransformationLinearize
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="offset">Buffer offset in bytes</param>
        /// <param name="format">format string for converted values</param>
        /// <param name="sensValues">linearization table: scaled values</param>
        /// <param name="physValues">linearization table: physical values</param>
        /// <param name="sensFactor">sensor factor</param>
        /// <param name="sensOffset">sensor offset</param>
        /// <param name="unit">display (converted) value unit</param>
        public TransformationLinearizeInt16(int offset, string format, double[] sensValues, double[] physValues, double sensFactor, double sensOffset, string unit)
            : base(offset, format, sensValues, physValues, sensFactor, sensOffset, unit) { }

        /// <summary>
        /// Get the converted value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <param name="offset">raw value offset</param>
        /// <returns>converted value (native type)</returns>
        public override double GetPhysicalValue(byte[] rawValueBuffer, int offset)
        {
            // Reads two bytes in machine byte order; throws ArgumentException when fewer than two
            // bytes remain after offset.
            return this.GetLinearizedValue(BitConverter.ToInt16(rawValueBuffer, offset) * this.SensorFactor + this.SensorOffset);
        }

        /// <summary>
        /// Get the raw value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <returns>raw value (native type)</returns>
        public override double GetRawValue(byte[] rawValueBuffer)
        {
            return BitConverter.ToInt16(rawValueBuffer, this.bufferOffset);
        }
    }

    /// <summary>
    /// Linearization transformation for raw values of type UInt16
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TransformationLinearizeUInt16 : TransformationLinearize
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="offset">Buffer offset in bytes</param>
        /// <param name="format">format string for converted values</param>
        /// <param name="sensValues">linearization table: scaled values</param>
        /// <param name="physValues">linearization table: physical values</param>
        /// <param name="sensFactor">sensor factor</param>
        /// <param name="sensOffset">sensor offset</param>
        /// <param name="unit">display (converted) value unit</param>
        public TransformationLinearizeUInt16(int offset, string format, double[] sensValues, double[] physValues, double sensFactor, double sensOffset, string unit)
            : base(offset, format, sensValues, physValues, sensFactor, sensOffset, unit) { }

        /// <summary>
        /// Get the converted value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <param name="offset">raw value offset</param>
        /// <returns>converted value (native type)</returns>
        public override double GetPhysicalValue(byte[] rawValueBuffer, int offset)
        {
            return this.GetLinearizedValue(BitConverter.ToUInt16(rawValueBuffer, offset) * this.SensorFactor + this.SensorOffset);
        }

        /// <summary>
        /// Get the raw value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <returns>raw value (native type)</returns>
        public override double GetRawValue(byte[] rawValueBuffer)
        {
            return BitConverter.ToUInt16(rawValueBuffer, this.bufferOffset);
        }
    }
    #endregion
    #region 32

    /// <summary>
    /// Linearization transformation for raw values of type Int32
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TransformationLinearizeInt32 : TransformationLinearize
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="offset">Buffer offset in bytes</param>
        /// <param name="format">format string for converted values</param>
        /// <param name="sensValues">linearization table: scaled values</param>
        /// <param name="physValues">linearization table: physical values</param>
        /// <param name="sensFactor">sensor factor</param>
        /// <param name="sensOffset">sensor offset</param>
        /// <param name="unit">display (converted) value unit</param>
        public TransformationLinearizeInt32(int offset, string format, double[] sensValues, double[] physValues, double sensFactor, double sensOffset, string unit)
            : base(offset, format, sensValues, physValues, sensFactor, sensOffset, unit) { }

        /// <summary>
        /// Get the converted value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <param name="offset">raw value offset</param>
        /// <returns>converted value (native type)</returns>
        public override double GetPhysicalValue(byte[] rawValueBuffer, int offset)
        {
            return this.GetLinearizedValue(BitConverter.ToInt32(rawValueBuffer, offset) * this.SensorFactor + this.SensorOffset);
        }

        /// <summary>
        /// Get the raw value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <returns>raw value (native type)</returns>
        public override double GetRawValue(byte[] rawValueBuffer)
        {
            return BitConverter.ToInt32(rawValueBuffer, this.bufferOffset);
        }
    }

    /// <summary>
    /// Linearization transformation for raw values of type UInt32
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TransformationLinearizeUInt32 : TransformationLinearize
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="offset">Buffer offset in bytes</param>
        /// <param name="format">format string for converted values</param>
        /// <param name="sensValues">linearization table: scaled values</param>
        /// <param name="physValues">linearization table: physical values</param>
        /// <param name="sensFactor">sensor factor</param>
        /// <param name="sensOffset">sensor offset</param>
        /// <param name="unit">display (converted) value unit</param>
        public TransformationLinearizeUInt32(int offset, string format, double[] sensValues, double[] physValues, double sensFactor, double sensOffset, string unit)
            : base(offset, format, sensValues, physValues, sensFactor, sensOffset, unit) { }

        /// <summary>
        /// Get the converted value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <param name="offset">raw value offset</param>
        /// <returns>converted value (native type)</returns>
        public override double GetPhysicalValue(byte[] rawValueBuffer, int offset)
        {
            return this.GetLinearizedValue(BitConverter.ToUInt32(rawValueBuffer, offset) * this.SensorFactor + this.SensorOffset);
        }

        /// <summary>
        /// Get the raw value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <returns>raw value (native type)</returns>
        public override double GetRawValue(byte[] rawValueBuffer)
        {
            return BitConverter.ToUInt32(rawValueBuffer, this.bufferOffset);
        }
    }
    #endregion
    #region 64

    /// <summary>
    /// Linearization transformation for raw values of type Int64
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TransformationLinearizeInt64 : TransformationLinearize
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="offset">Buffer offset in bytes</param>
        /// <param name="format">format string for converted values</param>
        /// <param name="sensValues">linearization table: scaled values</param>
        /// <param name="physValues">linearization table: physical values</param>
        /// <param name="sensFactor">sensor factor</param>
        /// <param name="sensOffset">sensor offset</param>
        /// <param name="unit">display (converted) value unit</param>
        public TransformationLinearizeInt64(int offset, string format, double[] sensValues, double[] physValues, double sensFactor, double sensOffset, string unit)
            : base(offset, format, sensValues, physValues, sensFactor, sensOffset, unit) { }

        /// <summary>
        /// Get the converted value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <param name="offset">raw value offset</param>
        /// <returns>converted value (native type)</returns>
        public override double GetPhysicalValue(byte[] rawValueBuffer, int offset)
        {
            // Int64 values beyond 2^53 lose precision when converted to double before the table
            // lookup.
            return this.GetLinearizedValue(BitConverter.ToInt64(rawValueBuffer, offset) * this.SensorFactor + this.SensorOffset);
        }

        /// <summary>
        /// Get the raw value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <returns>raw value (native type)</returns>
        public override double GetRawValue(byte[] rawValueBuffer)
        {
            return BitConverter.ToInt64(rawValueBuffer, this.bufferOffset);
        }
    }

    /// <summary>
    /// Linearization transformation for raw values of type UInt64
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TransformationLinearizeUInt64 : TransformationLinearize
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="offset">Buffer offset in bytes</param>
        /// <param name="format">format string for converted values</param>
        /// <param name="sensValues">linearization table: scaled values</param>
        /// <param name="physValues">linearization table: physical values</param>
        /// <param name="sensFactor">sensor factor</param>
        /// <param name="sensOffset">sensor offset</param>
        /// <param name="unit">display (converted) value unit</param>
        public TransformationLinearizeUInt64(int offset, string format, double[] sensValues, double[] physValues, double sensFactor, double sensOffset, string unit)
            : base(offset, format, sensValues, physValues, sensFactor, sensOffset, unit) { }

        /// <summary>
        /// Get the converted value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <param name="offset">raw value offset</param>
        /// <returns>converted value (native type)</returns>
        public override double GetPhysicalValue(byte[] rawValueBuffer, int offset)
        {
            return this.GetLinearizedValue(BitConverter.ToUInt64(rawValueBuffer, offset) * this.SensorFactor + this.SensorOffset);
        }

        /// <summary>
        /// Get the raw value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <returns>raw value (native type)</returns>
        public override double GetRawValue(byte[] rawValueBuffer)
        {
            return BitConverter.ToUInt64(rawValueBuffer, this.bufferOffset);
        }
    }
    #endregion
    #region float

    /// <summary>
    /// Linearization transformation for raw values of type Float32
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TransformationLinearizeFloat32 : TransformationLinearize
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="offset">Buffer offset in bytes</param>
        /// <param name="format">format string for converted values</param>
        /// <param name="sensValues">linearization table: scaled values</param>
        /// <param name="physValues">linearization table: physical values</param>
        /// <param name="sensFactor">sensor factor</param>
        /// <param name="sensOffset">sensor offset</param>
        /// <param name="unit">display (converted) value unit</param>
        public TransformationLinearizeFloat32(int offset, string format, double[] sensValues, double[] physValues, double sensFactor, double sensOffset, string unit)
            : base(offset, format, sensValues, physValues, sensFactor, sensOffset, unit) { }

        /// <summary>
        /// Get the converted value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <param name="offset">raw value offset</param>
        /// <returns>converted value (native type)</returns>
        public override double GetPhysicalValue(byte[] rawValueBuffer, int offset)
        {
            // The single is widened to double exactly. A NaN read from the buffer becomes a NaN
            // sensor value, which GetLinearizedValue returns as NaN.
            return this.GetLinearizedValue(BitConverter.ToSingle(rawValueBuffer, offset) * this.SensorFactor + this.SensorOffset);
        }

        /// <summary>
        /// Get the raw value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <returns>raw value (native type)</returns>
        public override double GetRawValue(byte[] rawValueBuffer)
        {
            return BitConverter.ToSingle(rawValueBuffer, this.bufferOffset);
        }
    }

    /// <summary>
    /// Linearization transformation for raw values of type Float64
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TransformationLinearizeFloat64 : TransformationLinearize
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="offset">Buffer offset in bytes</param>
        /// <param name="format">format string for converted values</param>
        /// <param name="sensValues">linearization table: scaled values</param>
        /// <param name="physValues">linearization table: physical values</param>
        /// <param name="sensFactor">sensor factor</param>
        /// <param name="sensOffset">sensor offset</param>
        /// <param name="unit">display (converted) value unit</param>
        public TransformationLinearizeFloat64(int offset, string format, double[] sensValues, double[] physValues, double sensFactor, double sensOffset, string unit)
            : base(offset, format, sensValues, physValues, sensFactor, sensOffset, unit) { }

        /// <summary>
        /// Get the converted value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <param name="offset">raw value offset</param>
        /// <returns>converted value (native type)</returns>
        public override double GetPhysicalValue(byte[] rawValueBuffer, int offset)
        {
            return this.GetLinearizedValue(BitConverter.ToDouble(rawValueBuffer, offset) * this.SensorFactor + this.SensorOffset);
        }

        /// <summary>
        /// Get the raw value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <returns>raw value (native type)</returns>
        public override double GetRawValue(byte[] rawValueBuffer)
        {
            return BitConverter.ToDouble(rawValueBuffer, this.bufferOffset);
        }
    }
    #endregion

    /// <summary>
    /// Linearization transformation for raw values of type Float64
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TransformationLinearizeNumeric : TransformationLinearize
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TransformationLinearizeNumeric(double[] sensValues, double[] physValues, double sensFactor, double sensOffset)
            : base(0, String.Empty, sensValues, physValues, sensFactor, sensOffset, String.Empty) { }

        /// <summary>
        /// Get the converted value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <param name="offset">raw value offset</param>
        /// <returns>converted value (native type)</returns>
        public override double GetPhysicalValue(byte[] rawValueBuffer, int offset)
        {
            // Reads an eight-byte double and routes it through GetPhysicalValue(double), so both
            // the sensor scaling and the table lookup apply. The constructor fixes bufferOffset at
            // 0, an empty format and no unit.
            return this.GetPhysicalValue(BitConverter.ToDouble(rawValueBuffer, offset));
        }

        /// <summary>
        /// Get the raw value (native type)
        /// </summary>
        /// <param name="rawValueBuffer">complete value buffer grid</param>
        /// <returns>raw value (native type)</returns>
        public override double GetRawValue(byte[] rawValueBuffer)
        {
            return BitConverter.ToDouble(rawValueBuffer, this.bufferOffset);
        }
    }
    #endregion
}
