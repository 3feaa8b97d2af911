/*
 * Describes an XCP signal on top of ArraySignalStub. It stores the memory address, address
 * extension, transmission rate, bit-operation settings, event-number data and array layout in
 * plain fields or auto-properties, without validation. AssignableEventNumbers and
 * CharacteristicDescription start as null. The second constructor presets the inherited
 * SignalType. IsPropertyEditable accepts five names and defers the rest to ArraySignalStub, and
 * XcpFxSignalStub inherits this behaviour unchanged.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.Types;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    /// <summary>
    /// Stub for XCP signals.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class XcpSignalStub : ArraySignalStub, IXcpSignal
    {
        /// <summary>
        /// These names must match the caller's strings exactly, because the switch is
        /// case-sensitive.
        /// </summary>
        private const string PROPERTY_ADDRESS = "Address";
        private const string PROPERTY_ADDRESS_EXTENSION = "AddressExt";

        /// <summary>
        /// All of these start at their type defaults (0, 0.0 or false) until set.
        /// </summary>
        private uint address;
        private int addressExt;
        private double transmissionRate;
        /// <summary>
        /// Until assigned, the mode holds the BitOperationMode member whose value is 0.
        /// </summary>
        private BitOperationMode _bitOperationMode;
        private bool _signExtend;

        /// <summary>
        /// SHIFT_COUNT refers to the ShiftCount auto-property, which has no explicit backing field.
        /// </summary>
        private const string BIT_OPERATION_MODE = "BitOperationMode";
        private const string SHIFT_COUNT = "ShiftCount";
        private const string SIGN_EXTEND = "SignExtend";

        /// <summary>
        /// Gets or sets the event number, which should be used for this signal. Not used during import.
        /// </summary>
        public uint PreferedEventNumber { get; set; } = 0xFFFF_FFFF;

        /// <inheritdoc />
        public XcpSignalStub()
        {
        }

        /// <inheritdoc />
        public XcpSignalStub(ImportedSignalType signalType)
        {
            // SignalType comes from ArraySignalStub, and the parameterless constructor leaves it
            // at its default.
            SignalType = signalType;
        }

        /// <inheritdoc />
        public uint Address
        {
            get => this.address;
            set => this.address = value;
        }

        /// <inheritdoc />
        public int AddressExt
        {
            // Because AddressExt is an int, negative values are accepted as they are.
            get => this.addressExt;
            set => this.addressExt = value;
        }

        /// <inheritdoc />
        public double TransmissionRate
        {
            // The rate is stored without a check, so zero or negative values are kept.
            get => this.transmissionRate;
            set => this.transmissionRate = value;
        }

        /// <inheritdoc />
        public BitOperationMode BitOperationMode
        {
            get => this._bitOperationMode;
            set => this._bitOperationMode = value;
        }

        /// <inheritdoc />
        public uint ShiftCount { get; set; }

        /// <inheritdoc />
        public bool SignExtend
        {
            // Nothing in this class links SignExtend to ShiftCount or BitOperationMode, so each
            // can be set on its own.
            get => this._signExtend;
            set => this._signExtend = value;
        }

        /// <inheritdoc />
        public bool EventNumberFixed { get; set; }

        /// <inheritdoc />
        public IList<uint> AssignableEventNumbers { get; set; }

        /// <inheritdoc />
        public ICharacteristicDescription CharacteristicDescription { get; set; }

        /// <inheritdoc />
        public IndexMode ArrayLayoutMode { get; set; }

        /// <inheritdoc />
        public int ArrayDimensionSizeX { get; set; }

        /// <inheritdoc />
        public int ArrayDimensionSizeY { get; set; }

        /// <inheritdoc />
        public int ArrayDimensionSizeZ { get; set; }

        /// <inheritdoc />
        public override bool IsPropertyEditable(string propertyType)
        {
            // The address pair and the three bit-operation names each fall through to true.
            switch (propertyType)
            {
                case PROPERTY_ADDRESS:
                case PROPERTY_ADDRESS_EXTENSION:
                    return true;

                case BIT_OPERATION_MODE:
                case SHIFT_COUNT:
                case SIGN_EXTEND:
                    return true;
            }

            // All other names, including "TransmissionRate", are decided by ArraySignalStub.
            return base.IsPropertyEditable(propertyType);
        }
    }
}
