/*
 * Exposes a GenericParamObjectCollection of transmission classes under ITransmissionClassList,
 * adding no members.
 */
namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    using System.Diagnostics.CodeAnalysis;
    using CALVETIX.Acquisition.Model;

    [ExcludeFromCodeCoverage]
    public class TransmissionClassListStub : GenericParamObjectCollection<ITransmissionClass>, ITransmissionClassList
    {
    }
}
