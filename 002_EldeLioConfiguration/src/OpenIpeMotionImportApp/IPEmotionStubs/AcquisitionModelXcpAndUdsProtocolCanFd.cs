/*
 * Defines the CAN FD forms of the XCP and UDS protocol objects, each adding FD bus timing settings
 * on top of its CAN-based parent class. Values are plain stored fields with no range checks. Each
 * class widens its parent's IsPropertyEditable by a list of FD property names before deferring to
 * the parent for anything else. The XCP class ties its Datarate to FdTransferBaudrate and keeps
 * the FD transport layer passed in, while the UDS class seeds fixed defaults in its constructor
 * and keeps Datarate separate.
 */
using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.Types;
using System;
using System.Diagnostics.CodeAnalysis;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    #region stubs for XCP/COC

    [ExcludeFromCodeCoverage]
    public class XcpProtocolCanFdStub : XcpProtocolCanStub, IXcpProtocolCanFd
    {
        private const string PROPERTY_FD_TRANSFER_BAUDRATE = "FdTransferBaudrate";
        private const string PROPERTY_FD_MAX_DLC = "FdMaxDlc";
        private const string PROPERTY_FD_MAX_DLC_REQUIRED = "FdMaxDlcRequired";
        private const string PROPERTY_FD_BTL_CYCLES = "FdBtlCycles";
        private const string PROPERTY_FD_RECEIVER_SAMPLE_POINT = "FdReceiverSamplePoint";
        private const string PROPERTY_FD_SJW = "FdSjw";
        private const string PROPERTY_FD_SYNC_EDGE = "FdSyncEdge";
        private const string PROPERTY_FD_SENDER_SAMPLE_POINT = "FdSenderSamplePoint";
        private const string PROPERTY_FD_TRANSCEIVER_DELAY_COMPENSATION = "FdTransceiverDelayCompensation";

        private uint fdTransferBaudrate;
        private byte fdMaxDlc;
        private bool fdMaxDlcRequired;
        private byte fdBtlCycles;
        private byte fdReceiverSamplePoint;
        private byte fdSjw;
        private byte fdSyncEdge;
        private byte fdSenderSamplePoint;
        private bool fdTransceiverDelayCompensation;

        public XcpProtocolCanFdStub(XcpProtocolCanFdTranslayerStub layer): base(layer)
        {
            // base(layer) runs first, and the layer is then also stored in the inherited
            // transportLayer field, so after construction that field holds the FD layer.
            transportLayer = layer;
        }

        public uint FdTransferBaudrate
        {
            get { return fdTransferBaudrate; }
            set { fdTransferBaudrate = value; }
        }

        public byte FdMaxDlc
        {
            get { return fdMaxDlc; }
            set { fdMaxDlc = value; }
        }

        public bool FdMaxDlcRequired
        {
            get { return fdMaxDlcRequired; }
            set { fdMaxDlcRequired = value; }
        }

        /// <summary>
        /// Datarate has no storage of its own: reading returns FdTransferBaudrate, and writing
        /// converts the double with Convert.ToUInt32. That call rounds to nearest with ties to
        /// even, so 2000000.5 stores 2000000 and 2000001.5 stores 2000002. It throws
        /// OverflowException for NaN or for values that round outside the uint range.
        /// </summary>
        public double Datarate
        {
            get { return FdTransferBaudrate; }
            set { FdTransferBaudrate = Convert.ToUInt32(value); }
        }

        /// <summary>
        /// UseFd is independent of the FD values; setting it changes no other property.
        /// </summary>
        public bool UseFd { get; set; }

        public byte FdBtlCycles
        {
            get { return fdBtlCycles; }
            set { fdBtlCycles = value; }
        }

        public byte FdReceiverSamplePoint
        {
            get { return fdReceiverSamplePoint; }
            set { fdReceiverSamplePoint = value; }
        }

        public byte FdSjw
        {
            get { return fdSjw; }
            set { fdSjw = value; }
        }

        public byte FdSyncEdge
        {
            get { return fdSyncEdge; }
            set { fdSyncEdge = value; }
        }

        public byte FdSenderSamplePoint
        {
            get { return fdSenderSamplePoint; }
            set { fdSenderSamplePoint = value; }
        }

        public bool FdTransceiverDelayCompensation
        {
            get { return fdTransceiverDelayCompensation; }
            set { fdTransceiverDelayCompensation = value; }
        }

        /// <summary>
        /// Nine FD names are editable. Datarate and UseFd are not in the list, so they follow
        /// XcpProtocolCanStub's rule.
        /// </summary>
        public override bool IsPropertyEditable(string propertyType)
        {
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
                default:
                    return base.IsPropertyEditable(propertyType);
            };
        }
    }

    #endregion

    #region stubs for UDS

    [ExcludeFromCodeCoverage]
    public class UdsProtocolCanFdStub : UdsProtocolStub, IUdsProtocolCanFd
    {
        private const string PROPERTY_FD_MAX_DLC = "FdMaxDlc";
        private const string PROPERTY_FD_RECEIVER_SAMPLE_POINT = "FdReceiverSamplePoint";
        private const string PROPERTY_FD_SJW = "FdSjw";
        private const string PROPERTY_FD_SENDER_SAMPLE_POINT = "FdSenderSamplePoint";

        private byte fdMaxDlc;
        private byte fdReceiverSamplePoint;
        private byte fdSjw;
        private byte fdSenderSamplePoint;

        /// <summary>
        /// Starting values are FdMaxDlc 8, both sample points 80 and FdSjw 15. FdBtlCycles,
        /// FdSyncEdge, Datarate, UseFd and FdTransceiverDelayCompensation start at 0 or false.
        /// </summary>
        public UdsProtocolCanFdStub() : base()
        {
                fdMaxDlc = 8;
                fdReceiverSamplePoint = 80;
                fdSjw = 15;
                fdSenderSamplePoint = 80;

        }

        public byte FdMaxDlc
        {
            get { return fdMaxDlc; }
            set { fdMaxDlc = value; }
        }

        /// <summary>
        /// Unlike the XCP class, Datarate here is its own stored value and is not linked to any
        /// baud rate property.
        /// </summary>
        public double Datarate { get; set; }

        public bool UseFd { get; set; }

        public byte FdReceiverSamplePoint
        {
            get { return fdReceiverSamplePoint; }
            set { fdReceiverSamplePoint = value; }
        }
        public byte FdSenderSamplePoint
        {
            get { return fdSenderSamplePoint; }
            set { fdSenderSamplePoint = value; }
        }
        public byte FdBtlCycles { get; set; }

        public byte FdSjw
        {
            get { return fdSjw; }
            set { fdSjw = value; }
        }

        public byte FdSyncEdge { get; set; }

        public bool FdTransceiverDelayCompensation { get; set; }

        /// <summary>
        /// Only four FD names are editable here. FdBtlCycles, FdSyncEdge and
        /// FdTransceiverDelayCompensation still have setters, but their editability comes from
        /// UdsProtocolStub.
        /// </summary>
        public override bool IsPropertyEditable(string propertyType)
        {
            switch (propertyType)
            {
                case PROPERTY_FD_MAX_DLC:
                case PROPERTY_FD_RECEIVER_SAMPLE_POINT:
                case PROPERTY_FD_SJW:
                case PROPERTY_FD_SENDER_SAMPLE_POINT:
                    return true;
                default:
                    return base.IsPropertyEditable(propertyType);
            }
        }
    }

    #endregion
}
