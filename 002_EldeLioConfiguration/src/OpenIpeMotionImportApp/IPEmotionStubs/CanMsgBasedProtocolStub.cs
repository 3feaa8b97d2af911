using CALVETIX.Acquisition.Model;
using CALVETIX.Import.Handler;
using CALVETIX.Import.Interfaces;
using CALVETIX.Shared.Model;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// CAN Message based protocol stub implements common Protocol properties.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public abstract class CanMsgBasedProtocolStub : SignalListStub, ICanMsgBasedProtocol, ISynchronizableImporterObject
    {
        #region ICanMsgBasedProtocol

        #region IsPropertyEditable

        /// <summary>
        /// Returns whether the passed property name can be edited by the user.
        /// </summary>
        /// <param name="propertyType"></param>
        /// <returns></returns>
        public abstract bool IsPropertyEditable(string propertyType);

        #endregion // IsPropertyEditable

        /// <summary>
        /// The baud rate defaults to 500000. The setter has no range check, so 0 is stored as
        /// given.
        /// </summary>
        private uint baudrate = 500000;
        /// <summary>
        /// Bus baud rate of the bus.
        /// Default value is 500000
        /// </summary>
        public uint Baudrate { get { return baudrate; } set { baudrate = value; } }

        /// <summary>
        /// The sample point is in percent and defaults to 80. Any double is accepted here,
        /// including 0, negative values and values above 100.
        /// </summary>
        private double samplepoint = 80;
        /// <summary>
        /// The sample point[%]. Default value is 80%
        /// </summary>
        public double SamplePoint { get { return samplepoint; } set { samplepoint = value; } }

        /// <summary>
        /// The number of bit time cycles.
        /// Determines the bit timing segment in the controller.
        /// Set this property to 0 if you want the converter to calculate
        /// the BTL cycles automatically.
        /// </summary>
        public byte BtlCycles { get; set; }

        /// <summary>
        /// The synchronization jump width defaults to 1 rather than the byte default of 0.
        /// </summary>
        private byte sjw = 1;
        /// <summary>
        /// The synchronization jump width.
        /// Default value is 1.
        /// </summary>
        public byte Sjw { get { return sjw; } set { sjw = value; } }

        /// <summary>
        /// Add a Ican message list.
        /// As the child of the List.
        /// </summary>
        public void AddCanMsgList(ICanMessageList canMsgListToAdd)
        {
            // The message list is stored as an ordinary child. CanMessageList only ever looks at
            // the first child, so a second list added here is kept but is never returned by that
            // property.
            AddChild(canMsgListToAdd);
        }

        /// <summary>
        /// Get Child as Ican message List
        /// </summary>
        public ICanMessageList CanMessageList
        {
            get
            {
                // With no child list, or an empty one, this returns null instead of throwing.
                // Callers must check for null.
                if (childList == null || childList.Count < 1)
                    return null;

                // The 'as' cast gives null when the first child is something other than an
                // ICanMessageList, even if a later child is one.
                return childList[0] as ICanMessageList;
            }
        }

        /// <summary>
        /// Remove the Ican message List.
        /// </summary>
        public void RemoveCanMsgList(ICanMessageList canMsgListToRemove)
        {
            // This removes the list only from the children. If another list was added after it,
            // that list moves to index 0 and becomes the one CanMessageList returns.
            RemoveChild(canMsgListToRemove);
        }

        #endregion // ICanMsgBasedProtocol

    }
}
