/*
 * Holds LIN bus settings on top of CanMsgBasedProtocolStub: per-message lengths, the protocol
 * version and a schedule table name.
 */
namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    using System.Diagnostics.CodeAnalysis;
    using CALVETIX.Acquisition.Model;

    [ExcludeFromCodeCoverage]
    public class LinProtocolStub : CanMsgBasedProtocolStub, ILinProtocol
    {
        private const string PROPERTY_BAUDRATE = "BaudRate";
        private const string PROPERTY_VERSION = "Version";

        /// <summary>
        /// Starts as an empty array rather than null. The setter keeps the caller's array itself,
        /// null included, so later changes to that array show through.
        /// </summary>
        private byte[] messageLengths = new byte[0];
        /// <summary>
        /// Version starts at 2.
        /// </summary>
        private double version = 2;

        public LinProtocolStub()
        {
        }

        public byte[] MessageLengths
        {
            get
            {
                return this.messageLengths;
            }

            set
            {
                this.messageLengths = value;
            }
        }

        public double Version
        {
            get
            {
                return this.version;
            }

            set
            {
                this.version = value;
            }
        }

        public string ScheduleTableName { get; set; }

        /// <summary>
        /// Only BaudRate and Version are editable; any other name returns false without asking the
        /// base class.
        /// </summary>
        public override bool IsPropertyEditable(string propertyType)
        {
            if (propertyType == PROPERTY_BAUDRATE ||
                propertyType == PROPERTY_VERSION)
            {
                return true;
            }

            return false;
        }
    }
}
