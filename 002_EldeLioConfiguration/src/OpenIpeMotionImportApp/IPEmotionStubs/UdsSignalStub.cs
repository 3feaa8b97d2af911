/*
 * Carries the address, read service and string-format settings of one UDS signal as plain
 * auto-properties on top of the inherited array signal behaviour. Its only logic decides which
 * property names may be edited.
 */
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.Types;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    [ExcludeFromCodeCoverage]
    public class UdsSignalStub : ArraySignalStub, IUdsSignal, IImportedSignal, IDiagnosticStringParameter
    {
        private const string PROPERTY_ADDRESS = "Address";
        private const string PROPERTY_ADDRESS_EXT = "AddressExt";
        private const string PROPERTY_SAMPLING_RATE = "SamplingRate";

        public uint Address { get; set; }

        public int AddressExt { get; set; }

        public AddressType AddressType { get; set; }

        public ServiceJobType ReadService { get; set; }

        public StringEncodingType StringEncoding { get; set; }

        public StringLengthInfoType StringLengthInfo
        {
            get; set;
        }

        public StringTerminationType StringTermination { get; set; }

        public uint StringMinLength { get; set; }

        public uint StringMaxLength { get; set; }

        /// <summary>
        /// Address, AddressExt and SamplingRate are accepted here by exact, case-sensitive name;
        /// any other name goes to the inherited check, whose answer is returned unchanged.
        /// </summary>
        public override bool IsPropertyEditable(string propertyType)
        {
            if (PROPERTY_ADDRESS == propertyType ||
                PROPERTY_ADDRESS_EXT == propertyType ||
                PROPERTY_SAMPLING_RATE == propertyType)
            {
                return true;
            }

            return base.IsPropertyEditable(propertyType);
        }
    }
}
