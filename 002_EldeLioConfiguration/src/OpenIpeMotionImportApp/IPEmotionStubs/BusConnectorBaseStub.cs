using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.Types;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    /// <summary>
    /// Base of the simulated bus connectors of the importer object model: the settings every bus
    /// connector has, with the bus specific ones left to the derived connector.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public abstract class BusConnectorBaseStub : ParamObjectStub, IBusConnectorImporter
    {
        /// <summary>
        /// Gets / sets the baud rate of the bus. Default value is 500000.
        /// </summary>
        public virtual uint Baudrate { get; set; } = 500000;

        /// <summary>
        /// Gets the baud rates the bus supports.
        /// </summary>
        public abstract uint[] SupportedBaudrates { get; }

        /// <summary>
        /// Gets / sets the timeout.
        /// </summary>
        public virtual uint Timeout { get; set; }

        /// <summary>
        /// Gets / sets whether the timeout is used.
        /// </summary>
        public virtual bool UseTimeout { get; set; }

        /// <summary>
        /// Gets the protocols (flags) the bus supports.
        /// </summary>
        public abstract ProtocolTypes SupportedProtocols { get; }

        /// <summary>
        /// Gets whether imported signals show their short name as display identifier.
        /// </summary>
        public virtual bool UseShortNameAsDisplayIdentifier => false;

        /// <summary>
        /// Gets whether multi cycle signals can be combined.
        /// </summary>
        public virtual bool SupportsCombinedMultiCycleSignals => false;

        /// <summary>
        /// Gets whether the bus can be scanned for J1939 parameter groups.
        /// </summary>
        public virtual bool SupportsScanJ1939 => false;

        /// <summary>
        /// Gets the number of polling DAQ lists the bus offers for the given protocol.
        /// </summary>
        public abstract int NumberOfPollingDaqLists(ProtocolTypes protos);

        /// <summary>
        /// Scans the bus for J1939 parameter groups. There is no bus here: nothing is found.
        /// </summary>
        public virtual bool ScanJ1939(uint baudRate, out List<uint> pgnList, out string resultMessage)
        {
            // The out values are an empty list and an empty string rather than null, so callers
            // can use them even when the result is false.
            pgnList = new List<uint>();
            resultMessage = string.Empty;
            // False means no scan result. This matches SupportsScanJ1939, which is false by
            // default.
            return false;
        }
    }
}
