using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;
using CALVETIX.Import.Interfaces;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    /// <summary>
    /// Stub for protocols of the XCP CAN Translayer (for example XCP_on_CAN).
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class XcpProtocolCanTranslayerStub : XcpProtocolStub, IXcpProtocol, IXcpProtocolCan, IXcpProtocolImporter, ISynchronizableImporterObject
    {
        /// <summary>
        /// These strings are the property names that IsPropertyEditable compares against, so each
        /// must match the name the caller passes exactly, including case.
        /// </summary>
        private const string PROPERTY_BAUDRATE = "BaudRate";
        private const string PROPERTY_CAN_ID_MASTER = "CanIDMaster";
        private const string PROPERTY_CAN_ID_SLAVE = "CanIDSlave";
        private const string PROPERTY_MAX_DLC_REQUIRED = "MaxDlcRequired";
        /// <summary>
        /// Backing fields for the CAN addressing members; the master and slave identifiers are kept
        /// as independent values.
        /// </summary>
        private uint canIdMaster;
        private uint canIdSlave;
        private bool maxDlcRequired;
        private ushort transportLayerVersion;
        private string transportLayerName;

        /// <summary>
        /// Gets or sets the sample point of the protocol. Not used during import.
        /// </summary>
        public double SamplePoint { get; set; } = 80;

        /// <summary>
        /// Gets or sets the SJW (Synchronization Jump Width). Not used during import.
        /// </summary>
        public byte Sjw { get; set; } = 1;

        /// <inheritdoc />
        public XcpProtocolCanTranslayerStub()
        {
        }

        /// <inheritdoc />
        public override ushort TransportLayerVersion
        {
            get => this.transportLayerVersion;
            set => this.transportLayerVersion = value;
        }

        /// <inheritdoc />
        public override string TransportLayerName
        {
            get => this.transportLayerName;
            set => this.transportLayerName = value;
        }

        /// <inheritdoc />
        public uint CanIDMaster
        {
            get => this.canIdMaster;
            set => this.canIdMaster = value;
        }

        /// <inheritdoc />
        public uint CanIDSlave
        {
            get => this.canIdSlave;
            set => this.canIdSlave = value;
        }

        /// <inheritdoc />
        public bool MaxDlcRequired
        {
            get => this.maxDlcRequired;
            set => this.maxDlcRequired = value;
        }

        /// <summary>
        /// Gets or sets the BtlCycles (Bit-Timing-Logic-Cycles). Not used during import.
        /// </summary>
        public byte BtlCycles { get; set; }

        /// <summary>
        /// Gets or sets the maximum busload. Not used during import.
        /// </summary>
        public double MaxBusLoad { get; set; }


        /// <inheritdoc />
        public void TransferPropertiesAndChildrenToProtocol(IXcpProtocol destinationProtocol)
        {
            // Always takes the item at index 0, because removing an item shifts the rest forward.
            // The loop ends only as RemoveDaqList shrinks xcpDaqList, so each moved list must
            // leave this protocol before it is added to the destination.
            while (this.xcpDaqList.Count > 0)
            {
                if (this.xcpDaqList[0] is IXcpDaqList daqList)
                {
                    this.RemoveDaqList(daqList);
                    // Parent is reassigned before AddDaqList, so the destination receives a list
                    // that already points to it.
                    daqList.Parent = destinationProtocol;
                    destinationProtocol.AddDaqList(daqList);
                }
            }

            // Calibration pages move the same way as DAQ lists: take the front item, detach it,
            // reparent it, then add it to the destination.
            while (this.calibrationPages.Count > 0)
            {
                if (this.calibrationPages[0] is IXcpCalibrationPage calibrationPage)
                {
                    this.RemoveCalibrationPage(calibrationPage);
                    calibrationPage.Parent = destinationProtocol;
                    destinationProtocol.AddCalibrationPage(calibrationPage);
                }
            }
        }

        /// <inheritdoc />
        public override bool IsPropertyEditable(string propertyType)
        {
            // The four CAN settings are editable here; any other name falls through to the base
            // decision.
            switch (propertyType)
            {
                case PROPERTY_BAUDRATE:
                case PROPERTY_CAN_ID_MASTER:
                case PROPERTY_CAN_ID_SLAVE:
                case PROPERTY_MAX_DLC_REQUIRED:
                    return true;
            }

            return base.IsPropertyEditable(propertyType);
        }
    }
}
