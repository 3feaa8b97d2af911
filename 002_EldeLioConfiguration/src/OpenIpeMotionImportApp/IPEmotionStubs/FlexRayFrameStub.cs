/*
 * Holds FlexRay frame settings as auto-properties. Signals and PDUs are not kept in separate
 * lists. Both go into the child list inherited from SignalListStub through AddChild and
 * RemoveChild. MoveSignalToFrame removes a signal here and hands it to another frame, and
 * IsPropertyEditable approves eight fixed property names.
 */
using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.Types;
using System;
using System.Diagnostics.CodeAnalysis;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    [ExcludeFromCodeCoverage]
    public class FlexRayFrameStub : SignalListStub, IFlexRayFrameImporter
    {
        public byte BaseCycle { get; set; }

        public FlexRayChannelRef ChannelRef { get; set; }

        public byte CycleRepetition { get; set; }

        public double RefreshTime { get; set; }

        public uint FrameID { get; set; }

        public FlexRayFrameType FrameType { get; set; }

        public ushort Length { get; set; }

        public String Sender { get; set; }

        public bool Cyclic { get; set; }

        public void AddSignal(IFlexRaySignal signal)
        {
            AddChild(signal);
        }

        public void RemoveSignal(IFlexRaySignal signal)
        {
            RemoveChild(signal);
        }

        /// <summary>
        /// PDUs share the same inherited child list as signals.
        /// </summary>
        public void AddPdu(IPdu pdu)
        {
            AddChild(pdu);
        }

        public void RemovePdu(IPdu pdu)
        {
            RemoveChild(pdu);
        }

        public bool IsMultiCycleFrame { get; set; }

        public String Comment { get; set; }

        public void MoveSignalToFrame(IFlexRaySignal flexRaySignal, IFlexRayFrame destinationFrame)
        {
            // The signal is taken out first and then added through the destination's own
            // AddSignal, which decides how it is stored. When the destination is this frame, the
            // signal ends up removed and added again.
            RemoveSignal(flexRaySignal);
            destinationFrame.AddSignal(flexRaySignal);
        }

        public virtual bool IsPropertyEditable(String propertyType)
        {
            switch (propertyType)
            {
                // The switch compares names with case-sensitive string equality. For example,
                // "FrameID" as spelled by the property throws, while "FrameId" returns true. Names
                // outside this set, such as "Sender", "Cyclic" or "IsMultiCycleFrame", also throw.
                case PROPERTY_FRAME_ID:
                case PROPERTY_COMMENT:
                case PROPERTY_LENGTH:
                case PROPERTY_BASE_CYCLE:
                case PROPERTY_CHANNEL_REF:
                case PROPERTY_CYCLE_REPETITION:
                case PROPERTY_FRAME_TYPE:
                case PROPERTY_REFRESH_TIME:
                    {
                        return true;
                    }
                default:
                    throw new NotImplementedException(String.Format("Unsupported Property: {0}", propertyType));
            }
        }

        private const String PROPERTY_FRAME_ID = "FrameId";
        private const String PROPERTY_COMMENT = "Comment";
        private const String PROPERTY_LENGTH = "Length";
        private const String PROPERTY_BASE_CYCLE = "BaseCycle";
        private const String PROPERTY_CHANNEL_REF = "ChannelRef";
        private const String PROPERTY_CYCLE_REPETITION = "CycleRepetition";
        private const String PROPERTY_FRAME_TYPE = "FrameType";
        private const String PROPERTY_REFRESH_TIME = "RefreshTime";
    }
}
