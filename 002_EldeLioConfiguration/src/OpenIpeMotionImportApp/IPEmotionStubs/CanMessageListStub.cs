/*
 * Groups CAN messages under one list object. Adding or removing a message is passed straight to
 * the child handling inherited from SignalListStub, so this class keeps no storage of its own.
 */
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    [ExcludeFromCodeCoverage]
    public class CanMessageListStub : SignalListStub, ICanMessageList
    {
        public CanMessageListStub()
        {
        }

        public void AddCanMsg(ICanMessage canMsgToAdd)
        {
            this.AddChild(canMsgToAdd);
        }

        public void RemoveCanMsg(ICanMessage canMsgToRemove)
        {
            this.RemoveChild(canMsgToRemove);
        }
    }
}
