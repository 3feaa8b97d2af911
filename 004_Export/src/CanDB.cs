/*
 * Models a CAN network description for XML export. A network holds a baudrate attribute, named
 * nodes with their transmitted messages, and signals that carry bit layout, scaling, range,
 * multiplexing and value tables. Name setters derive an identifier-conform AdaptedName and a
 * ShortName cut to 32 characters, and NameModified reports when either differs from the given
 * name. The working objects sit behind XmlIgnore properties, and the serialized properties read
 * through to them, so the XML shows the current DataFormat, FactorOffsetScaling and Range.
 * VTabScaling turns physical value ranges into raw integer keys and later emits them as ValueEntry
 * items in insertion order.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using CALVETIX.Shared.Base.ErrorHandling;

namespace CALVETIX.Export.CanDB
{
    [XmlRoot("Network")]
    public class CanDB
    {
        /// <summary>
        /// The constructors add this same instance to the attributes list, and Baudrate reads and
        /// writes it, so a change appears in the serialized Attribute element as long as that
        /// instance stays in the list.
        /// </summary>
        [XmlIgnore]
        public CanDbAttribute baudrate = new CanDbAttribute("Baudrate", 500000);

        /// <summary>
        /// Network name used by the parameterless constructor, which XmlSerializer needs; the
        /// two-argument constructor replaces it.
        /// </summary>
        private string networkName = "M_LOG";
        private List<CanDbAttribute> attributes = new List<CanDbAttribute>();
        private List<CanDBCanNode> nodes = new List<CanDBCanNode>();

        /// <summary>
        /// Held in memory only; no XML element is written for it, and IsFd wraps it.
        /// </summary>
        [XmlIgnoreAttribute]
        public bool isFd = false;

        /// <summary>
        /// Registers the default 500000 baudrate attribute, so a network built this way starts with
        /// one Attribute element.
        /// </summary>
        public CanDB()
        {
            attributes.Add(baudrate);
        }

        /// <summary>
        /// Writes the baudrate into the shared attribute before adding it, so the attribute list
        /// holds the given value.
        /// </summary>
        public CanDB(string networkName, uint baudrate)
        {
            this.networkName = networkName;
            this.baudrate.Value = baudrate;
            attributes.Add(this.baudrate);
        }

        [XmlElement("Attribute")]
        public List<CanDbAttribute> Attributes
        {
            get { return attributes; }
            // A replacement list is only tied to the baudrate field if it contains that same
            // instance.
            set { attributes = value; }
        }

        [XmlElement("Name")]
        public string NetworkName 
        {
            get { return networkName; }
            set { networkName = value; }
        }

        [XmlIgnore]
        public uint Baudrate
        {
            get { return baudrate.Value; }
            set { baudrate.Value = value; }
        }

        [XmlIgnore]
        public bool IsFd
        {
            get { return isFd; }
            set { isFd = value; }
        }

        /// <summary>
        /// DbId is the node count at the time of the call, so ids run 0, 1, 2 in the order nodes
        /// are added; a null array leaves the node without messages.
        /// </summary>
        public CanDBCanNode AddNode(string name, CanMessage[] msgList)
        {
            CanDBCanNode node = new CanDBCanNode(nodes.Count, name, msgList);
            nodes.Add(node);
            return node;
        }

        /// <summary>
        /// Numbers nodes like the array overload; the messages are copied into the node's own list
        /// when it is created, so later changes to msgList do not reach the node.
        /// </summary>
        public CanDBCanNode AddNode(string name, IEnumerable<CanMessage> msgList)
        {
            CanDBCanNode node = new CanDBCanNode(nodes.Count, name, msgList);
            nodes.Add(node);
            return node;
        }

        /// <summary>
        /// Has no setter, yet XmlSerializer still writes each node as a Node element because the
        /// property returns a list.
        /// </summary>
        [XmlElement("Node")]
        public List<CanDBCanNode> Nodes
        {
            get { return nodes; }
        }
    }

    /// <summary>
    /// Sender node: Name is written as the Name element and the transmitted messages as TxMessage
    /// elements, while DbId and the derived names stay in memory.
    /// </summary>
    public class CanDBCanNode
    {
        public CanDBCanNode() { }

        /// <summary>
        /// Assigning through the Name property also fills AdaptedName and ShortName.
        /// </summary>
        public CanDBCanNode(int id, string name)
        {
            this.DbId = id;
            this.Name = name;
        }

        public CanDBCanNode(int id, string name, IEnumerable<CanMessage> txMsgList)
            : this(id, name)
        {
            // A null message list is allowed and leaves the node with an empty transmit list.
            if(txMsgList != null)
            {
                txCanMessageList.AddRange(txMsgList);
            }
        }

        private string name;
        [XmlIgnore]
        public int DbId { get; set; }

        [XmlElement("Name")]
        public string Name
        {
            get { return name; }
            // Name must not be null, because the conversion calls Replace on it. Example: "1
            // Motor" becomes "1_Motor", then gets "C_" prepended because it does not start with a
            // letter, giving "C_1_Motor"; a result longer than 32 characters is cut to its first
            // 32.
            set
            {
                name = value;
                AdaptedName = CanDbOutputHelpers.GetConformIdentifier(name);
                ShortName = AdaptedName.Length > 32 ? AdaptedName.Remove(32) : AdaptedName;
            }
        }

        [XmlIgnore]
        public string AdaptedName { get; private set; }

        [XmlIgnore]
        public string ShortName
        {
            get; 
            set;
        }

        /// <summary>
        /// Example: "Motor" gives false and "1 Motor" gives true. Name must have been set first,
        /// since Equals is called on ShortName.
        /// </summary>
        [XmlIgnore]
        public bool NameModified
        {
            get { return !ShortName.Equals(Name); }
        }

        private List<CanMessage> txCanMessageList = new List<CanMessage>();
        [XmlElement("TxMessage")]
        public List<CanMessage> TxCanMessageList
        {
            get { return txCanMessageList; }
        }

        /// <summary>
        /// Unlike the constructor, this passes msgList straight to List.AddRange, which rejects
        /// null.
        /// </summary>
        public void AddTxMessageList(IEnumerable<CanMessage> msgList)
        {
            txCanMessageList.AddRange(msgList);
        }

        public void AddTxMessage(CanMessage msg)
        {
            txCanMessageList.Add(msg);
        }
    }

    /// <summary>
    /// Signal entry whose working objects are XmlIgnore; the XML gets flattened elements such as
    /// Bitposition, Factor and Minimum, which read through to them.
    /// </summary>
    public class CanDBSignal
    {
        public CanDBSignal() { }

        /// <summary>
        /// range and dataFormat must be non-null for the flattened properties to work, and a null
        /// foScaling becomes factor 1, offset 0. A multiplexorSignal without multiplexValue makes
        /// the output carry Multiplexer=true; with a value it carries MultiplexerSignal and
        /// MultiplexerValue instead.
        /// </summary>
        public CanDBSignal(string name, string comment, string unit, uint canId, ByteOrder byteOrder, Range range, DataFormat dataFormat,
            FactorOffsetScaling foScaling = null, double samplingRate = 0, VTabScaling vTab = null,
            string multiplexorSignal = null, ulong? multiplexValue = null)
        {
            Name = name;
            this.comment = comment;
            this.unit = unit;
            this.canID = canId;
            this.byteOrder = byteOrder;
            this.range = range;
            this.dataFormat = dataFormat;
            if(foScaling == null)
            {
                scaling = new FactorOffsetScaling();
            } else
            {
                scaling = foScaling;
            }
            this.samplingRate = samplingRate;
            vTabScaling = vTab;
            this.multiplexorSignal = multiplexorSignal;
            if (multiplexValue != null)
            {
                this.multiplexorValue = multiplexValue;
            }
        }

        [XmlIgnore] public object Tag { get; set; }

        private string name;
        [XmlIgnore]
        public string Name
        {
            get { return name; }
            // Example: "2nd Speed" gives AdaptedName "C_2nd_Speed", while Name keeps the original
            // text.
            set
            {
                name = value;
                adaptedName = CanDbOutputHelpers.GetConformIdentifier(name);
                ShortName = adaptedName.Length > 32 ? adaptedName.Remove(32) : adaptedName;
            }
        }

        private string adaptedName = null;
        /// <summary>
        /// Written as the Name element. When this setter runs, for instance while XmlSerializer
        /// reads a file, it overwrites name with the adapted text, so NameModified then only
        /// reflects truncation to 32 characters; the value must be non-null because its Length is
        /// read.
        /// </summary>
        [XmlElement("Name")]
        public string AdaptedName
        {
            get { return adaptedName; }
            set
            {
                adaptedName = value;
                name = adaptedName;
                ShortName = adaptedName.Length > 32 ? adaptedName.Remove(32) : adaptedName;
            }
        }

        [XmlIgnore]
        public string ShortName
        {
            get; 
            set;
        }

        /// <summary>
        /// Compares the original name with ShortName, so it is true after any character
        /// replacement, added prefix or cut.
        /// </summary>
        [XmlIgnore]
        public bool NameModified
        {
            get { return !ShortName.Equals(Name); }
        }

        [XmlElement("Attribute")]
        public List<CanDbAttribute> Attributes = new List<CanDbAttribute>();

        [XmlElement("Receiver")]
        public List<MessageSourceTargetName> Receivers = new List<MessageSourceTargetName>();

        /// <summary>
        /// Reads and writes through dataFormat, so the XML shows the current DataFormat start bit.
        /// </summary>
        [XmlElement("Bitposition")]
        public uint BitPosition
        {
            get { return dataFormat.StartBit; }
            set { dataFormat.StartBit = value; }
        }

        [XmlElement("Bitsize")]
        public uint BitSize
        {
            get { return dataFormat.BitCount; }
            set { dataFormat.BitCount = value; }
        }

        private ByteOrder byteOrder;
        [XmlElement("Byteorder")]
        public ByteOrder ByteOrder
        {
            get { return byteOrder; }
            set { byteOrder = value; }
        }

        /// <summary>
        /// Float32 gives "IEEE Float" and Float64 "IEEE Double"; any other type gives "Signed" or
        /// "Unsigned" from IsSigned. The empty setter makes XmlSerializer treat the property as
        /// read/write so that it is written, and values read back are dropped.
        /// </summary>
        [XmlElement("Valuetype")]
        public string ValueType
        {
            get
            {
                if (dataFormat.IsFloat())
                {
                    if (dataFormat.DataType == DataType.Float32)
                    {
                        return "IEEE Float";
                    }
                    else if (dataFormat.DataType == DataType.Float64)
                    {
                        return "IEEE Double";
                    }
                }
                return dataFormat.IsSigned ? "Signed" : "Unsigned";
            }
            set { }
        }

        /// <summary>
        /// Factor and Offset map straight onto the stored scaling object, which is the same
        /// instance passed to the constructor when one was given.
        /// </summary>
        [XmlElement("Factor")]
        public double Factor
        {
            get { return scaling.Factor; }
            set { scaling.Factor = value; }
        }

        [XmlElement("Offset")]
        public double Offset
        {
            get { return scaling.Offset; }
            set { scaling.Offset = value; }
        }

        [XmlElement("Minimum")]
        public double Minimum
        {
            get { return range.Min; }
            set { range.Min = value; }
        }

        [XmlElement("Maximum")]
        public double Maximum
        {
            get { return range.Max; }
            set { range.Max = value; }
        }

        private string unit;
        [XmlElement("Unit")]
        public string Unit
        {
            get { return unit; }
            set { unit = value; }
        }

        private string comment;
        [XmlElement("Comment")]
        public string Comment
        {
            get { return comment; }
            set { comment = value; }
        }

        public void AddAttribute(CanDbAttribute attribute)
        {
            Attributes.Add(attribute);
        }

        private uint canID;
        [XmlIgnore]
        public uint CanID
        {
            get { return canID; }
            set { canID = value; }
        }

        private Range range;
        [XmlIgnore]
        public Range Range
        {
            get { return range; }
            set { range = value; }
        }

        private DataFormat dataFormat;
        [XmlIgnore]
        public DataFormat DataFormat
        {
            get { return dataFormat; }
            set { dataFormat = value; }
        }

        private FactorOffsetScaling scaling;
        [XmlIgnore]
        public FactorOffsetScaling Scaling
        {
            get { return scaling; }
            set { scaling = value; }
        }

        private VTabScaling vTabScaling;
        [XmlIgnore]
        public VTabScaling VTabScaling
        {
            get { return vTabScaling; }
            set { vTabScaling = value; }
        }

        /// <summary>
        /// Builds a new list on each read and passes ShortName for the too-many-entries warning; it
        /// returns null when there is no table, so no ValueDescription elements are written.
        /// </summary>
        [XmlElement("ValueDescription")]
        public List<ValueEntry> ValueDescription
        {
            get
            {
                if(vTabScaling == null)
                {
                    return null;
                }
                List<ValueEntry> entryList = new List<ValueEntry>();
                vTabScaling.AddEntries(entryList, this.ShortName);
                return entryList;
            }
        }

        [XmlIgnore]
        public string Sign
        {
            get
            {
                return dataFormat.IsSigned ? "-" : "+";
            }
        }

        private double samplingRate;
        [XmlIgnore]
        public double SamplingRate
        {
            get { return samplingRate; }
            set { samplingRate = value; }
        }

        private string multiplexorSignal;

        private ulong? multiplexorValue;

        /// <summary>
        /// Example: a multiplexor signal with value 3 gives "m3", a signal without a value gives
        /// "M", and no signal gives an empty string.
        /// </summary>
        [XmlIgnore]
        public string MultiplexData
        {
            get
            {
                if(multiplexorSignal != null)
                {
                    return multiplexorValue.HasValue ? "m" + multiplexorValue.Value : "M";
                }
                return string.Empty;
            }
        }

        #region Multiplexer Signals

        /// <summary>
        /// The ...Specified properties follow the XmlSerializer convention that an attribute is
        /// written only when its Specified property returns true.
        /// </summary>
        [XmlAttribute("MultiplexerSignal")]
        public string MultiplexerSignal
        {
            get { return multiplexorSignal; }
            set { multiplexorSignal = value; }
        }

        /// <summary>
        /// True only for a multiplexed signal, that is, a non-empty signal name together with a
        /// value.
        /// </summary>
        [XmlIgnore]
        public bool MultiplexerSignalSpecified
        {
            get { return !string.IsNullOrEmpty(multiplexorSignal) && multiplexorValue.HasValue; }
        }

        /// <summary>
        /// The getter reads Value directly, so it is valid only when a value is set;
        /// MultiplexerValueSpecified keeps the serializer from reading it otherwise.
        /// </summary>
        [XmlAttribute("MultiplexerValue")]
        public ulong MultiplexerValue {
            get { return multiplexorValue.Value; }
            set { multiplexorValue = value; }
        }

        [XmlIgnore]
        public bool MultiplexerValueSpecified
        {
            get { return this.MultiplexerSignalSpecified; }
        }

        /// <summary>
        /// Written only when MultiplexerSpecified is true, so the attribute appears with the value
        /// true and is otherwise left out.
        /// </summary>
        [XmlAttribute("Multiplexer")]
        public bool Multiplexer 
        {
            get { return this.MultiplexerSpecified; }
            set { ;} // not relevant. Setter needed for proper serialization!
        }

        /// <summary>
        /// True for a non-empty signal name with no value.
        /// </summary>
        [XmlIgnore]
        public bool MultiplexerSpecified
        {
            get { return !string.IsNullOrEmpty(multiplexorSignal) && !multiplexorValue.HasValue; }
        }

        #endregion // Multiplexer Signals

        /// <summary>
        /// Returns the original, unconverted name, which is null if Name was never set.
        /// </summary>
        public override string ToString()
        {
            return name;
        }
    }

    /// <summary>
    /// Linear raw-to-physical conversion. Example with factor 0.5 and offset 10: raw 4 gives 12,
    /// and PhysToRaw(12) gives 4 back.
    /// </summary>
    public class FactorOffsetScaling
    {
        private double factor;
        private double offset;

        public FactorOffsetScaling() : this(1.0, 0.0) { }

        public FactorOffsetScaling(double factor, double offset)
        {
            this.factor = factor;
            this.offset = offset;
        }

        public double Factor
        {
            get { return factor; }
            set { factor = value; }
        }

        public double Offset
        {
            get { return offset; }
            set { offset = value; }
        }

        public double RawToPhys(double value)
        {
            return (value * factor) + offset;
        }

        /// <summary>
        /// A factor of 0 divides by zero in double arithmetic and yields infinity or NaN rather
        /// than an exception.
        /// </summary>
        public double PhysToRaw(double value)
        {
            return (value - offset)/factor;
        }
    }

    public class DataFormat
    {
        private uint startBit;
        private uint bitCount;
        private bool isSigned;
        private DataType dataType;

        public DataFormat() { }

        public DataFormat(uint startBit, DataType dataType, uint bitCount, bool isSigned)
        {
            this.startBit = startBit;
            this.dataType = dataType;
            this.bitCount = bitCount;
            this.isSigned = isSigned;
        }

        public uint StartBit
        {
            get { return startBit; }
            set { startBit = value; }
        }

        public DataType DataType
        {
            get { return dataType; }
            set { dataType = value; }
        }

        public uint BitCount
        {
            get { return bitCount; }
            set { bitCount = value; }
        }

        /// <summary>
        /// Only Float32 and Float64 count, and ValueType relies on this to choose the IEEE strings.
        /// </summary>
        public bool IsFloat()
        {
            return (dataType == DataType.Float32) || (dataType == DataType.Float64);
        }

        public bool IsSigned
        {
            get { return isSigned; }
            set { isSigned = value; }
        }
    }

    /// <summary>
    /// Value table for an integer signal. Entries maps each raw value to its text, and Numbers
    /// records the keys in the order they were added, so output follows insertion order and the
    /// first text added for a value wins.
    /// </summary>
    public class VTabScaling
    {
        private readonly DataType dataType;
        private readonly FactorOffsetScaling scaling;

        public bool IsRangeScaling { get; private set; }

        /// <summary>
        /// rawToSensorRange converts physical bounds to raw values in AddRange; IsRangeScaling
        /// decides whether AddEntries caps the output at VALUETAB_RANGE_UPPER_LIMIT.
        /// </summary>
        public VTabScaling(DataType signalDataType, FactorOffsetScaling rawToSensorRange, bool isRangeScaling = true)
        {
            Entries = new Dictionary<int, string>();
            Numbers = new List<int>();
            this.dataType = signalDataType;
            this.scaling = rawToSensorRange;
            this.IsRangeScaling = isRangeScaling;
        }

        /// <summary>
        /// Adds text for every raw value in the half-open interval from the converted min to the
        /// converted max. Example: UInt8 with factor 0.5 and offset 0, AddRange(1, 2, "x") gives
        /// raw 2 to 4 and adds keys 2 and 3.
        /// </summary>
        public void AddRange(double min, double max, string text)
        {
            // map given min/max double values (which are Sensor value range
            // to raw value range here)
            double minRaw = scaling.PhysToRaw(min);
            double maxRaw = scaling.PhysToRaw(max);
            
            // handle scale s.t. min < max
            if (minRaw > maxRaw)
            {
                // A negative factor reverses the bounds; with factor -1, the range 2 to 5 turns
                // into raw -2 to -5, so they are swapped.
                double temp = minRaw;
                minRaw = maxRaw;
                maxRaw = temp;
            }

            // a single value ends before the next one (else a value at the type's minimum, e.g. 0, is dropped below)
            if (minRaw == maxRaw)
            {
                // Example: AddRange(7, 7) with factor 1 becomes raw 7 to 8 and adds key 7 only.
                maxRaw += 1;
            }

            int rangeMin;
            int rangeMax;

            // Each integer case first drops intervals that lie wholly outside the type, such as a
            // UInt8 interval ending at or below 0, then clamps both bounds into the type.
            // decimal.ToInt32 truncates toward zero, so raw 2.5 becomes 2, and the raw bounds must
            // be finite because new decimal throws OverflowException on NaN or infinity.
            switch (dataType)
            {
                case DataType.UInt8:
                    if (minRaw > byte.MaxValue || maxRaw <= 0) return;
                    rangeMin = RawToInt32(minRaw, 0, byte.MaxValue);
                    rangeMax = RawToInt32(maxRaw, 0, byte.MaxValue);
                    break;
                case DataType.UInt16:
                    if (minRaw > ushort.MaxValue || maxRaw <= 0) return;
                    rangeMin = RawToInt32(minRaw, 0, ushort.MaxValue);
                    rangeMax = RawToInt32(maxRaw, 0, ushort.MaxValue);
                    break;
                // The 64-bit types share the 32-bit limits, so every key fits in an int.
                case DataType.UInt32:
                case DataType.UInt64:
                    if (minRaw > uint.MaxValue || maxRaw <= 0) return;
                    // Raw values above int.MaxValue become negative keys; for example, 4294967295
                    // is stored as -1.
                    rangeMin = RawUInt32ToInt32(minRaw, 0, uint.MaxValue);
                    rangeMax = RawUInt32ToInt32(maxRaw, 0, uint.MaxValue);
                    break;
                case DataType.SInt8:
                    if (minRaw > sbyte.MaxValue || maxRaw <= sbyte.MinValue) return;
                    rangeMin = RawToInt32(minRaw, sbyte.MinValue, sbyte.MaxValue);
                    rangeMax = RawToInt32(maxRaw, sbyte.MinValue, sbyte.MaxValue);
                    break;
                case DataType.SInt16:
                    if (minRaw > short.MaxValue || maxRaw <= short.MinValue) return;
                    rangeMin = RawToInt32(minRaw, short.MinValue, short.MaxValue);
                    rangeMax = RawToInt32(maxRaw, short.MinValue, short.MaxValue);
                    break;
                case DataType.SInt32:
                case DataType.SInt64:
                    if (minRaw > int.MaxValue || maxRaw <= int.MinValue) return;
                    rangeMin = RawToInt32(minRaw, int.MinValue, int.MaxValue);
                    rangeMax = RawToInt32(maxRaw, int.MinValue, int.MaxValue);
                    break;
                default: // no integer data type, so no vtab needed
                    return;
            }

            // The loop uses != with unchecked wrapping, so an unsigned interval crossing
            // int.MaxValue still runs. Example: raw 2147483647 to 2147483649 gives rangeMin
            // 2147483647 and rangeMax -2147483647, and the loop adds int.MaxValue then
            // int.MinValue.
            for (int i = rangeMin; i != rangeMax; i = unchecked(i + 1))
            {
                if (!Entries.ContainsKey(i))
                {
                    Entries.Add(i, text);
                    this.Numbers.Add(i);
                }
            }

            // Clamping can collapse both bounds into one; for example, UInt8 raw 255 to 256 both
            // clamp to 255, which leaves the loop empty, so this step adds that single value.
            if (rangeMin == rangeMax && !Entries.ContainsKey(rangeMin))
            {
                Entries.Add(rangeMin, text);
                this.Numbers.Add(rangeMin);
            } 
        }

        /// <summary>
        /// Clamps in decimal so that values beyond the int range compare exactly before conversion.
        /// </summary>
        private static int RawToInt32(double raw, int min, int max)
        {
            decimal clamped = System.Math.Max(new decimal(raw), min);
            clamped = System.Math.Min(clamped, max);
            return decimal.ToInt32(clamped);
        }

        /// <summary>
        /// Clamps into the uint range, then reinterprets the uint's four bytes as an int, so
        /// 2147483648 maps to int.MinValue.
        /// </summary>
        private static int RawUInt32ToInt32(double raw, uint min, uint max)
        {
            decimal clamped = System.Math.Max(new decimal(raw), min);
            clamped = System.Math.Min(clamped, max);
            return BitConverter.ToInt32(BitConverter.GetBytes(decimal.ToUInt32(clamped)), 0);
        }

        /// <summary>
        /// Takes raw keys directly, without scaling or clamping. Equal bounds add just that value,
        /// otherwise the keys min to max-1 are added, and nothing is added when min exceeds max.
        /// </summary>
        public void AddRawRange(int min, int max, string text)
        {
            if (min == max)
            {
                if (!Entries.ContainsKey(max))
                {
                    Entries.Add(max, text);
                    this.Numbers.Add(max);
                }
            }
            else
            {
                for (int i = min; i < max; i++)
                {
                    if (!Entries.ContainsKey(i))
                    {
                        Entries.Add(i, text);
                        this.Numbers.Add(i);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for a value without text, and AddEntries skips such values.
        /// </summary>
        internal string GetText(int number)
        {
            return Entries.ContainsKey(number) ? Entries[number] : null;
        }

        /// <summary>
        /// With range scaling, only the first 5000 recorded keys are emitted and one warning naming
        /// the signal is logged per call. Keys are written as decimal strings, so an unsigned raw
        /// 4294967295 appears as "-1".
        /// </summary>
        public void AddEntries(List<ValueEntry> entryList, string sigName)
		{
            int maxNumberOfEntries = this.IsRangeScaling
                ? System.Math.Min(this.Numbers.Count, CanDbOutputHelpers.VALUETAB_RANGE_UPPER_LIMIT)
                : this.Numbers.Count;
            if (maxNumberOfEntries < this.Numbers.Count)
            {
                LogMessageHandler.AddMessage(MsgSink.File, DateTime.Now, MessageType.Warning, string.Format(Properties.Resources.WARNING_VTAB_RANGE_CONTAINS_TOO_MANY_ENTRIES, sigName), "CanDBWriter");
            }
			for (int index = 0; index < maxNumberOfEntries; index++)
			{
				int number = Numbers[index];
				string text = GetText(number);
				if (text != null)
				{
					entryList.Add(new ValueEntry(number.ToString(), text));
				}
			}
		}

        /// <summary>
        /// Private store that only AddRange and AddRawRange fill, in both cases together with
        /// Numbers, so the two hold the same keys.
        /// </summary>
        IDictionary<int, string> Entries { get; set; }
        internal IList<int> Numbers { get; private set; }
        /// <summary>
        /// Number of distinct raw values that have a text.
        /// </summary>
        internal int Count
        {
            get { return Entries.Count; }
        }
    }
}
