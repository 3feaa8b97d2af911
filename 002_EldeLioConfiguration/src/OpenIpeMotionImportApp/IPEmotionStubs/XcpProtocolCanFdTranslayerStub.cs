/*
 * Holds the CAN FD bit-timing and payload settings of an XCP-on-CAN-FD protocol object, layered on
 * the CAN translayer stub. Each value sits in a plain backing field, and nothing checks its range.
 * Datarate is a double view over FdTransferBaudrate, so both properties read and write the same
 * field. IsPropertyEditable answers true for the nine FD property names. It hands every other name
 * to the CAN translayer stub, which adds BaudRate, CanIDMaster, CanIDSlave and MaxDlcRequired
 * before asking its own base.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;
using CALVETIX.Import.Interfaces;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    /// <summary>
    /// Stub for protocols of the XCP CAN FD Translayer.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class XcpProtocolCanFdTranslayerStub : XcpProtocolCanTranslayerStub, IXcpProtocol, IXcpProtocolCanFd, ISynchronizableImporterObject
    {
        /// <summary>
        /// IsPropertyEditable matches these names by exact, case-sensitive string comparison, so a
        /// caller must pass the same spelling for the property to count as editable.
        /// </summary>
        private const string PROPERTY_FD_TRANSFER_BAUDRATE = "FdTransferBaudrate";
        private const string PROPERTY_FD_MAX_DLC = "FdMaxDlc";
        private const string PROPERTY_FD_MAX_DLC_REQUIRED = "FdMaxDlcRequired";
        private const string PROPERTY_FD_BTL_CYCLES = "FdBtlCycles";
        private const string PROPERTY_FD_RECEIVER_SAMPLE_POINT = "FdReceiverSamplePoint";
        private const string PROPERTY_FD_SJW = "FdSjw";
        private const string PROPERTY_FD_SYNC_EDGE = "FdSyncEdge";
        private const string PROPERTY_FD_SENDER_SAMPLE_POINT = "FdSenderSamplePoint";
        private const string PROPERTY_FD_TRANSCEIVER_DELAY_COMPENSATION = "FdTransceiverDelayCompensation";

        /// <summary>
        /// Every FD field starts at its type default (0 or false) until it is set, because the
        /// constructor assigns nothing.
        /// </summary>
        private uint fdTransferBaudrate;
        private byte fdMaxDlc;
        /// <summary>
        /// This flag is separate from the inherited MaxDlcRequired, so setting one leaves the other
        /// unchanged.
        /// </summary>
        private bool fdMaxDlcRequired;
        private byte fdBtlCycles;
        private byte fdReceiverSamplePoint;
        private byte fdSjw;
        private byte fdSyncEdge;
        private byte fdSenderSamplePoint;
        private bool fdTransceiverDelayCompensation;

        /// <inheritdoc />
        public XcpProtocolCanFdTranslayerStub()
        {
        }

        /// <inheritdoc />
        public uint FdTransferBaudrate
        {
            get => this.fdTransferBaudrate;
            set => this.fdTransferBaudrate = value;
        }

        /// <inheritdoc />
        public byte FdMaxDlc
        {
            get => this.fdMaxDlc;
            set => this.fdMaxDlc = value;
        }

        /// <inheritdoc />
        public bool FdMaxDlcRequired
        {
            get => this.fdMaxDlcRequired;
            set => this.fdMaxDlcRequired = value;
        }

        /// <inheritdoc />
        public double Datarate
        {
            // Reading widens the stored uint to double exactly, so a stored 2000000 reads back as
            // 2000000.0.
            get => this.FdTransferBaudrate;
            // Convert.ToUInt32 rounds to the nearest integer, with ties going to even: 500000.5
            // becomes 500000 and 500001.5 becomes 500002. A negative value below -0.5, a value of
            // uint.MaxValue + 0.5 or more, or NaN throws OverflowException.
            set => this.FdTransferBaudrate = Convert.ToUInt32(value);
        }

        /// <inheritdoc />
        public bool UseFd
        {
            // UseFd has no backing field and defaults to false, and its value changes none of the
            // FD properties or Datarate here.
            get;
            set;
        }

        /// <inheritdoc />
        public byte FdBtlCycles
        {
            get => this.fdBtlCycles;
            set => this.fdBtlCycles = value;
        }

        /// <inheritdoc />
        public byte FdReceiverSamplePoint
        {
            get => this.fdReceiverSamplePoint;
            set => this.fdReceiverSamplePoint = value;
        }

        /// <inheritdoc />
        public byte FdSjw
        {
            get => this.fdSjw;
            set => this.fdSjw = value;
        }

        /// <inheritdoc />
        public byte FdSyncEdge
        {
            get => this.fdSyncEdge;
            set => this.fdSyncEdge = value;
        }

        /// <inheritdoc />
        public byte FdSenderSamplePoint
        {
            get => this.fdSenderSamplePoint;
            set => this.fdSenderSamplePoint = value;
        }

        /// <inheritdoc />
        public bool FdTransceiverDelayCompensation
        {
            get => this.fdTransceiverDelayCompensation;
            set => this.fdTransceiverDelayCompensation = value;
        }

        /// <inheritdoc />
        public override bool IsPropertyEditable(string propertyType)
        {
            // The cases fall through together, so any of the nine names returns true.
            switch (propertyType)
            {
                case PROPERTY_FD_TRANSFER_BAUDRATE:
                case PROPERTY_FD_MAX_DLC:
                case PROPERTY_FD_MAX_DLC_REQUIRED:
                case PROPERTY_FD_BTL_CYCLES:
                case PROPERTY_FD_RECEIVER_SAMPLE_POINT:
                case PROPERTY_FD_SJW:
                case PROPERTY_FD_SYNC_EDGE:
                case PROPERTY_FD_SENDER_SAMPLE_POINT:
                case PROPERTY_FD_TRANSCEIVER_DELAY_COMPENSATION:
                    return true;
            }

            // Any name not listed above, including the plain CAN names, is decided by the CAN
            // translayer stub's check.
            return base.IsPropertyEditable(propertyType);
        }
    }
}
