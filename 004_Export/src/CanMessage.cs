/*
 * Holds one CAN frame of the export model: its ID (bit 31 marks an extended frame), name variants,
 * DLC, sample rate and signals, laid out for XML serialization. Setting Name derives the conform
 * AdaptedName and a ShortName cut to 32 characters, which CanDBWriter may later replace with a
 * unique one. Changing SampleRate or Cyclic rewrites the GenMsg entries in Attributes. AddSignal
 * packs signals into at most 64 bits unless byte sharing was enabled at construction.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CALVETIX.Export.CanDB
{
	/// <summary>
	/// Summary description for CanMessage.
	/// </summary>
	public class CanMessage
	{
        /// <summary>
        /// When bit 31 is set in the ID, the message counts as extended.
        /// </summary>
        public const uint extendedIdBit = 0x80000000;
        string name;
		uint canID;
		bool isExtended;
		bool isFd;
		byte bitsUsed;
		byte dlc;
		double sampleRate;
		/// <summary>
		/// Set only by the five-argument constructor; it makes AddSignal accept every signal
		/// without bit packing.
		/// </summary>
		readonly bool byteSharing;
		readonly List<CanDBSignal> signals;
        bool cyclic;

        [XmlElement("Attribute")]
        public List<CanDbAttribute> Attributes = new List<CanDbAttribute>();

        /// <summary>
        /// Setting Cyclic through the property already adds the GenMsgSendType attribute;
        /// Attributes exists by then because field initializers run before the constructor body.
        /// </summary>
        public CanMessage()
		{
			bitsUsed = 0;
            Cyclic = true;
			signals = new List<CanDBSignal>(8);
		}

		public CanMessage(uint canId, string name) : this()
		{
			this.canID = canId;
			isExtended = (canId & extendedIdBit) != 0;
			Name = name;
		}

		public CanMessage(uint canId, string name, byte dlc) : this(canId, name)
		{
			this.dlc = dlc;
		}

		/// <summary>
		/// Stores the rate in the field and then refreshes the attributes explicitly, with the same
		/// result as the SampleRate setter.
		/// </summary>
		public CanMessage(uint canId, string name, byte dlc, double sampleRate) : this(canId, name, dlc)
		{
			this.sampleRate = sampleRate;
			UpdateAttributes();
		}

		public CanMessage(uint canId, string name, byte dlc, double sampleRate, bool byteSharing) : this(canId, name, dlc)
		{
			this.sampleRate = sampleRate;
			this.byteSharing = byteSharing;
			UpdateAttributes();
		}

		public string Name
		{
            get
            {
				return name;
            }
            // AdaptedName and ShortName are recomputed on every assignment, replacing any unique
            // ShortName set earlier. A 40-character conform name yields a ShortName made of its
            // first 32 characters.
            set
            {
				name = value;
                AdaptedName = CanDbOutputHelpers.GetConformIdentifier(name);
                ShortName = AdaptedName.Length > 32 ? AdaptedName.Remove(32) : AdaptedName;

            }
        }

        [XmlIgnore]
        public string AdaptedName
        {
            get;
            private set;
        }

        [XmlIgnore]
        public string ShortName
        {
            get;
            set;
        }

        [XmlIgnore]
        public bool NameModified
        {
            get
            {
                // Also true when the only change is a uniqueness suffix or truncation.
                return !ShortName.Equals(Name);
            }
        }

        [XmlIgnore]
        public bool IsExtended
        {
            get
            {
                return isExtended;
            }
            set
            {
                // The ID bit wins: assigning false cannot clear the flag while bit 31 of the ID is
                // set.
                isExtended = value | ((canID & extendedIdBit) != 0);
            }
        }

        [XmlIgnore]
        public bool IsFd
        {
            get
            {
                return isFd;
            }
            set
            {
                isFd = value;
            }
        }

        /// <summary>
        /// With byte sharing every signal is accepted and the message keeps the highest positive
        /// signal rate. Otherwise a signal is accepted only if the running bit total stays at or
        /// below 64, and the last positive rate wins. When no DLC was given, the signal is placed
        /// right after the previous ones, with Motorola start bits moved up by 7. With 16 bits
        /// used, an Intel signal starts at 16 and a Motorola one at 23. A rejected signal returns
        /// false and leaves the message unchanged.
        /// </summary>
        public bool AddSignal(CanDBSignal signal)
		{
			Boolean rVal = false;

			if (byteSharing)
			{
				signal.CanID = canID;
				signals.Add(signal);
                if (signal.SamplingRate > 0.0)
                {
					SampleRate = Math.Max(sampleRate, signal.SamplingRate);
                }
				rVal = true;
			}
			else
			{
				if (bitsUsed + CanDbOutputHelpers.GetBitLength(signal.DataFormat.DataType) < 65)
				{
					if (dlc == 0)
					{
						signal.DataFormat.StartBit = bitsUsed;
						if (signal.ByteOrder == ByteOrder.MOTOROLA)
							signal.DataFormat.StartBit += 7;
					}

					signal.CanID = canID;
					signals.Add(signal);
					if (signal.SamplingRate > 0.0)
						SampleRate = signal.SamplingRate;
					bitsUsed += CanDbOutputHelpers.GetBitLength(signal.DataFormat.DataType);

					rVal = true;
				}
			}
			return rVal;
		}

		/// <summary>
		/// The sample rate in Hz
		/// </summary>
        [XmlIgnore]
		public double SampleRate
		{
            get
            {
                return sampleRate;
            }
            set
            {
                sampleRate = value;
                UpdateAttributes();
            }
        }

		/// <summary>
		/// If this message will be spontaneous or cyclic.
		/// </summary>
        [XmlIgnore]
		public bool Cyclic
        {
            get
            {
                return cyclic;
            }
            set
            {
                cyclic = value;
                UpdateAttributes();
            }
        }

        /// <summary>
        /// Updates existing entries in place or adds them once. Convert.ToUInt32 rounds to the
        /// nearest integer, ties to even; 20 Hz gives 50 and 50000. With rate 0, existing cycle
        /// entries are left as they are. A positive rate so small that the microsecond value
        /// exceeds uint.MaxValue throws OverflowException.
        /// </summary>
        private void UpdateAttributes()
        {
            int index = Attributes.FindIndex(t => t.Name == "GenMsgSendType");
            if (index >= 0)
            {
                Attributes[index].StringValue = Cyclic ? "cyclic" : "spontaneous";
            }
            else
            {
                Attributes.Add(new CanDbAttribute("GenMsgSendType", Cyclic ? "cyclic" : "spontaneous"));
            }

            index = Attributes.FindIndex(t => t.Name == "GenMsgCycleTime");
            if (SampleRate > 0.0)
            {
                if (index >= 0)
                {
                    Attributes[index].Value = Convert.ToUInt32(1000 / SampleRate);
                }
                else
                {
                    Attributes.Add(new CanDbAttribute("GenMsgCycleTime", Convert.ToUInt32(1000 / SampleRate)));
                }
                index = Attributes.FindIndex(t => t.Name == "GenMsgCycleTimeus");
                if (index >= 0)
                {
                    Attributes[index].Value = Convert.ToUInt32(1000000 / SampleRate);
                }
                else
                {
                    Attributes.Add(new CanDbAttribute("GenMsgCycleTimeus", Convert.ToUInt32(1000000 / SampleRate)));
                }
            }
        }

        [XmlElement("DLC")]
        public byte Dlc
        {
            get
            {
                // Without an explicit DLC, the used bits are rounded up to whole bytes: 12 bits
                // give 2.
                if (dlc == 0)
                {
                    return (byte)Math.Ceiling(bitsUsed / 8.0);
                }
                else
                {
                    return dlc;
                }
            }
            set
            {
                dlc = value;
            }
        }

        [XmlElement("ID")]
        public uint CanID
        {
            get
            {
                return canID;
            }
            set
            {
                canID = value;
                // The extended flag is set when bit 31 is present but never cleared here.
                if ((canID & extendedIdBit) != 0)
                    isExtended = true;
            }
        }

        public enum FrameTypeType
        {
            [XmlEnum(Name = "CAN Standard")]
            Standard,
            [XmlEnum(Name = "CAN Extended")]
            Extended
        }

        [XmlElement("Frametype")]
        public FrameTypeType FrameType
        {
            get
            {
                return IsExtended ? FrameTypeType.Extended : FrameTypeType.Standard;
            }
            set
            {
                // Setting Standard leaves the message extended if its ID has bit 31 set.
                IsExtended = (value == FrameTypeType.Extended);
            }
        }

        [XmlElement("Comment")]
        public string Comment { get; set; }

		public override string ToString()
		{
			return name;
		}

		/// <summary>
		/// Get-only; XmlSerializer adds deserialized signals to the existing list.
		/// </summary>
		[XmlElement("Signal")]
		public List<CanDBSignal> Signals
		{
			get
			{
				return signals;
			}
		}
	}
}
