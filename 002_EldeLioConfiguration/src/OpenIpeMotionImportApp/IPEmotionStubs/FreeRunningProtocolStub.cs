using System;
using CALVETIX.Acquisition.Model;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Free Running protocol.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class FreeRunningProtocolStub : CanMsgBasedProtocolStub, IFreeRunningProtocol
    {
        #region ICanMsgBasedProtocol

        #region IsPropertyEditable

        /// <summary>
        /// Returns whether the passed property name can be edited by the user.
        /// </summary>
        /// <param name="propertyType"></param>
        /// <returns></returns>
        public override bool IsPropertyEditable(string propertyType)
        {
            // Only BaudRate, IsJ1939 and DataRate are known here. Names of inherited properties
            // such as SamplePoint, BtlCycles or Sjw reach the default and throw.
            switch (propertyType)
            {
                case PROPERTY_BAUDRATE:
                case PROPERTY_IS_J1939:
                case PROPERTY_DATARATE:
                    return true;

                // An unknown name throws NotImplementedException instead of returning false.
                default:
                    throw new NotImplementedException(string.Format("Unsupported Property: {0}",
                        propertyType));
            }
        }

        #endregion // IsPropertyEditable
        #endregion // ICanMsgBasedProtocol

        #region Constants

        /// <summary>
        /// Name of the property BaudRate.
        /// </summary>
        private const string PROPERTY_BAUDRATE = "BaudRate";

        /// <summary>
        /// Name of the property DataRate.
        /// </summary>
        private const string PROPERTY_DATARATE = "DataRate";

        /// <summary>
        /// Name of the property IsJ1939.
        /// </summary>
        private const string PROPERTY_IS_J1939 = "IsJ1939";

        #endregion // Constants

        #region Properties

        private bool isJ1939;

        /// <summary>
        /// Determinates if the protocol is J1939
        /// </summary>
        public bool IsJ1939
        {
            get { return isJ1939; }
            set { isJ1939 = value; }
        }

        /// <summary>
        /// The sample point[%]. Default value is 80%
        /// </summary>
        public double SamplePointFast
        {
            get
            {
                // SamplePointFast has no storage of its own. It reads the byte in
                // FdReceiverSamplePoint, widened to double.
                return Convert.ToDouble(this.FdReceiverSamplePoint);
            }
            set
            {
                // Convert.ToByte rounds to the nearest whole number, with halves going to the even
                // neighbour. So 80.6 reads back as 81 and 80.5 as 80. Values below 0 or above 255
                // throw OverflowException.
                this.FdReceiverSamplePoint = Convert.ToByte(value);
            }
        }

        /// <summary>
        /// The data rate defaults to 0 and is not range-checked. The listed set of values is not
        /// enforced here.
        /// </summary>
        private double datarate;

        /// <summary>
        /// Used to set set the CAN FD Datarate. This is the Datarate, the CAN bus is using for data rate switch.
        /// Desired range from 500000 to 3150000. A closed set of values might be necessary depending on the toolchain:
        /// 500000   ,
        /// 833000   ,
        /// 1000000  ,
        /// 1666000  ,
        /// 2250000  ,
        /// 2500000  ,
        /// 3150000
        /// </summary>
        public double Datarate
        {
            get
            {
                return datarate;
            }
            set
            {
                datarate = value;
            }
        }

        /// <summary>
        /// A new protocol has FD switched off until UseFd is set.
        /// </summary>
        private bool useFd;

        /// <summary>
        /// Used to set if the CAN FD Protocol should be used
        /// </summary>
        public bool UseFd
        {
            get
            {
                return useFd;
            }
            set
            {
                useFd = value;
            }
        }

        /// <summary>
        /// Used to set set the Sample point FD (attribute name = "brp_fd")
        /// </summary>
        public byte FdReceiverSamplePoint
        {
            get
            {
                return fdSamplePoint;
            }
            set
            {
                fdSamplePoint = value;
            }
        }
        /// <summary>
        /// This one field backs both FdReceiverSamplePoint and SamplePointFast. Writing either one
        /// changes what the other returns.
        /// </summary>
        private byte fdSamplePoint;

        /// <summary>
        /// Used to set the BRTL Cycles (attribute name = "btl_cycles_fd")
        /// </summary>
        public byte FdBtlCycles { get; set; }


        /// <summary>
        /// Unlike Sjw, which starts at 1, the FD jump width starts at 0.
        /// </summary>
        private byte fdSjw;
        /// <summary>
        /// Used to set the Synchronization Jump Width (attribute name = "sjw_fd")
        /// </summary>
        public byte FdSjw
        {
            get { return fdSjw; }
            set { fdSjw = value; }
        }

        /// <summary>
        /// Used to set the Synchro Edge (attribute name = "synchro_edge_fd")
        /// </summary>
        public byte FdSyncEdge { get; set; }

        /// <summary>
        /// Used to set the sampling point fast (attribute name = "sample_point_fd")
        /// </summary>
        public byte FdSenderSamplePoint { get; set; }

        /// <summary>
        /// Defines if for each CAN bus the transceiver delay has to
        /// be considered (attribute name = "transceiver_delay_compensation")
        /// </summary>
        public bool FdTransceiverDelayCompensation { get; set; }
        #endregion // Properties
    }
}
