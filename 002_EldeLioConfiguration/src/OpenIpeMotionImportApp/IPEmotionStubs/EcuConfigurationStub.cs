/*
 * Manages the ECU list: adding and removing an ECU pass it to the AddChild and RemoveChild methods
 * inherited from SignalListStub.
 */
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    [ExcludeFromCodeCoverage]
    public class EcuConfigurationStub : SignalListStub, IEcuList
    {
        public void AddEcu(IEcu ecuToAdd)
        {
            AddChild(ecuToAdd);
        }

        public void RemoveEcu(IEcu ecuToRemove)
        {
            RemoveChild(ecuToRemove);
        }
    }
}
