/*
 * Holds J1939 messages as children of CanMsgBasedProtocolStub, starting at the standard J1939 bus
 * rate of 250 kbit/s.
 */
namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    using System.Collections;
    using System.Diagnostics.CodeAnalysis;
    using CALVETIX.Acquisition.Model;

    [ExcludeFromCodeCoverage]
    public class J1939ProtocolStub : CanMsgBasedProtocolStub, IJ1939Protocol
    {
        private const string PROPERTY_BAUDRATE = "BaudRate";

        public J1939ProtocolStub()
        {
            this.Baudrate = 250000;
        }

        public void AddJ1939Message(IJ1939Message messageToAdd)
        {
            AddChild(messageToAdd);
        }

        public IEnumerable J1939MessageList
        {
            // Returns the inherited child list itself rather than a copy, so messages added or
            // removed later show up through it.
            get { return childList; }
        }

        public void RemoveJ1939Message(IJ1939Message messageToRemove)
        {
            RemoveChild(messageToRemove);
        }

        public override bool IsPropertyEditable(string propertyType)
        {
            // Only "BaudRate" is editable; every other name returns false without consulting the
            // base class.
            if (propertyType == PROPERTY_BAUDRATE)
            {
                return true;
            }

            return false;
        }
    }
}
