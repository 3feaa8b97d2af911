/*
 * Models a single CAN message that owns signals and PDUs as children of the inherited signal list.
 * A signal moves to another message or PDU by first being detached from its current owner and then
 * attached to the destination. Only five named properties count as editable, and any other name
 * raises NotImplementedException.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    [ExcludeFromCodeCoverage]
    public class CanMessageStub : SignalListStub, ICanMessageImporter
    {
        private const string PROPERTY_CAN_ID = "CanIdentifier";
        private const string PROPERTY_COMMENT = "Comment";
        private const string PROPERTY_LENGTH = "Dlc";
        private const string PROPERTY_IS_CAN_FD_MESSAGE = "IsFd";
        private const string PROPERTY_CYCLIC = "Cyclic";

        /// <summary>
        /// The constructor is internal, so only code in this assembly creates messages. The mask
        /// starts with all 32 bits set, and messages start out cyclic.
        /// </summary>
        internal CanMessageStub()
        {
            CanMask = uint.MaxValue;
            Cyclic = true;
        }

        public ushort Length { get; set; }

        public uint CanID { get; set; }

        public uint CanMask { get; set; }

        public string Sender { get; set; }

        public bool IsFd { get; set; }

        public bool Cyclic { get; set; }

        public void AddSignal(ICanDBSignal signal)
        {
            this.AddChild(signal);
        }

        public void RemoveSignal(ICanDBSignal signal)
        {
            this.RemoveChild(signal);
        }

        public void AddPdu(IPdu pdu)
        {
            this.AddChild(pdu);
        }

        public void RemovePdu(IPdu pdu)
        {
            this.RemoveChild(pdu);
        }

        public string Comment { get; set; }

        public double CycleTime { get; set; }

        public void MoveSignalToMessage(ICanDBSignal canDbSignal, ICanMessage destinationMessage)
        {
            // A signal inside a PDU is detached from that PDU. Any other signal is taken to be a
            // direct child of this message and is removed from it. Removing before adding keeps
            // the signal from having two owners at once.
            if (canDbSignal.Parent is IPdu pdu)
            {
                pdu.RemoveSignal(canDbSignal);
            }
            else
            {
                this.RemoveSignal(canDbSignal);
            }

            destinationMessage.AddSignal(canDbSignal);
        }

        /// <summary>
        /// Uses the same detach rule as MoveSignalToMessage, but the signal ends up in the
        /// destination PDU.
        /// </summary>
        public void MoveSignalToPdu(ICanDBSignal canDbSignal, IPdu destinationPdu)
        {
            if (canDbSignal.Parent is IPdu pdu)
            {
                pdu.RemoveSignal(canDbSignal);
            }
            else
            {
                this.RemoveSignal(canDbSignal);
            }

            destinationPdu.AddSignal(canDbSignal);
        }

        public virtual bool IsPropertyEditable(string propertyType)
        {
            if (propertyType == PROPERTY_CAN_ID ||
                propertyType == PROPERTY_COMMENT ||
                propertyType == PROPERTY_LENGTH ||
                propertyType == PROPERTY_IS_CAN_FD_MESSAGE ||
                propertyType == PROPERTY_CYCLIC)
            {
                return true;
            }

            throw new NotImplementedException($"Unsupported Property: {propertyType}");
        }
    }
}
