/*
 * A SOME/IP signal object that adds a settable MessageID to SignalStub and overrides the
 * editability check by property name. Timeout and SamplingRate may be edited, MessageId may not,
 * and every other name falls through to SignalStub's rule.
 */
using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.Types;
using System.Diagnostics.CodeAnalysis;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    [ExcludeFromCodeCoverage]
    public class SomeIpSignalStub : SignalStub, ISomeIpSignal
    {
        private const string PROPERTY_MESSAGE_ID = "MessageId";
        private const string PROPERTY_TIMEOUT = "Timeout";
        private const string PROPERTY_SAMPLING_RATE = "SamplingRate";

        public SomeIpSignalStub() : base() { }

        public uint MessageID
        {
            get;
            set;
        }

        /// <summary>
        /// Names match exactly and case-sensitively, and a null name matches no case, so it goes to
        /// the base.
        /// </summary>
        public override bool IsPropertyEditable(string propertyType)
        {
            switch(propertyType)
            {
                case PROPERTY_TIMEOUT:
                    return true;
                case PROPERTY_MESSAGE_ID:
                    return false;
                case PROPERTY_SAMPLING_RATE:
                    return true;
                default:
                    return base.IsPropertyEditable(propertyType);
            }
        }
    }
}
