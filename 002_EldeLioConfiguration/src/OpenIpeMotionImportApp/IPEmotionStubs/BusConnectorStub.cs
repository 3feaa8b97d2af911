using System.Diagnostics.CodeAnalysis;
using CALVETIX.Shared.Types;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    /// <summary>
    /// The simulated CAN bus connector (handed to the host's acceptance filter dialog).
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class BusConnectorStub : BusConnectorBaseStub
    {
        /// <summary>
        /// The CAN protocols (flags).
        /// </summary>
        private const ProtocolTypes CanProtocolTypes =
            ProtocolTypes.CAN | ProtocolTypes.CAN_DYNAMIC_PDU | ProtocolTypes.CC | ProtocolTypes.XCP_ON_CAN;

        /// <summary>
        /// The usual CAN baud rates.
        /// </summary>
        private static readonly uint[] CanBaudrates =
        {
            10000, 20000, 50000, 83333, 100000, 125000, 250000, 500000, 800000, 1000000
        };

        /// <summary>
        /// Initialisiert eine neue Instanz der Klasse <see cref="BusConnectorStub"/>.
        /// </summary>
        public BusConnectorStub()
        {
        }

        /// <inheritdoc />
        public override uint[] SupportedBaudrates => CanBaudrates;

        /// <inheritdoc />
        public override ProtocolTypes SupportedProtocols => CanProtocolTypes;

        /// <inheritdoc />
        public override int NumberOfPollingDaqLists(ProtocolTypes protos)
        {
            // The switch compares the whole flag value, not single bits. Only exactly CAN gives 5;
            // a combination such as CAN | XCP_ON_CAN falls to the default and gives 0.
            switch (protos)
            {
                case ProtocolTypes.CAN:
                    return 5;
                default:
                    return 0;
            }
        }
    }
}
