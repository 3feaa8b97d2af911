/*
 * Groups GMLAN signals into one transmission class whose request rate follows from the category
 * given at construction. Signals are attached and detached through the child list of
 * SignalListStub. IsPropertyEditable lets Name and RequestRate change while the category stays
 * fixed.
 */
namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using CALVETIX.Acquisition.Model;
    using CALVETIX.Import.Interfaces;
    using CALVETIX.Shared.Types;

    [ExcludeFromCodeCoverage]
    public class GmLanTransmissionClassStub : SignalListStub, ITransmissionClass, ISynchronizableImporterObject
    {
        private const string PROPERTY_NAME = "Name";
        private const string PROPERTY_REQUEST_RATE = "RequestRate";
        private const string PROPERTY_TRANSMISSION_CATEGORY = "TransmissionCategory";

        /// <summary>
        /// Slow maps to 10, Normal to 100, and Fast and Unknown both to 1000. Any other category
        /// value leaves RequestRate at its default of 0, and the public setter can overwrite the
        /// rate later.
        /// </summary>
        public GmLanTransmissionClassStub(TransmissionCategory category)
        {
            TransmissionCategory = category;

            switch (TransmissionCategory)
            {
                case TransmissionCategory.Slow:
                    RequestRate = 10;
                    break;

                case TransmissionCategory.Normal:
                    RequestRate = 100;
                    break;

                case TransmissionCategory.Fast:
                    RequestRate = 1000;
                    break;

                case TransmissionCategory.Unknown:
                    RequestRate = 1000;
                    break;
            }
        }

        public int RequestRate { get; set; }

        public TransmissionCategory TransmissionCategory { get; private set; }

        public void AddSignal(ISignal signal)
        {
            AddChild(signal);
        }

        public void RemoveSignal(ISignal signal)
        {
            RemoveChild(signal);
        }

        /// <summary>
        /// Names other than the three listed throw NotImplementedException instead of falling back,
        /// so callers may only ask about Name, RequestRate or TransmissionCategory.
        /// </summary>
        public virtual bool IsPropertyEditable(string propertyType)
        {
            switch (propertyType)
            {
                case PROPERTY_NAME:
                case PROPERTY_REQUEST_RATE:
                    return true;

                case PROPERTY_TRANSMISSION_CATEGORY:
                    return false;

                default:
                    throw new NotImplementedException(string.Format("Unsupported Property: {0}", propertyType));
            }
        }
    }
}
