/*
 * Acts as the FlexRay transport layer that XcpProtocolFlexRayStub forwards to. It overrides the
 * buffer members and the transport-layer name and version so the values live in its own fields
 * instead of being forwarded again. It is built through the parameterless base constructor, so its
 * own transportLayer stays null, and these overrides are what keep those calls away from a null
 * layer. The file also defines a plain property bag describing one FlexRay buffer.
 */
#pragma warning disable

using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.Types;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
	[ExcludeFromCodeCoverage]
	public class XcpProtocolFlexRayTranslayerStub : XcpProtocolFlexRayStub
	{
		/// <summary>
		/// Set only through SetInitialCmdBuffer. It stays null until that call.
		/// </summary>
		private IXcpProtocolFlexRayBuffer initialCmdBuffer;
		private IXcpProtocolFlexRayBuffer initialCmdResponseOrErrorBuffer;
		/// <summary>
		/// One list for the object's whole lifetime. PoolBuffer hands out this same instance, so
		/// callers see, and can change, the contents directly.
		/// </summary>
		private readonly IList<IXcpProtocolFlexRayBuffer> pool = new List<IXcpProtocolFlexRayBuffer>();

		/// <summary>
		/// Auto-properties replace the base versions, which would otherwise delegate to the null
		/// transportLayer.
		/// </summary>
		public override ushort TransportLayerVersion { get; set; }
		public override string TransportLayerName { get; set; }

		public XcpProtocolFlexRayTranslayerStub()
		{
			// Default settings for a new layer, written through the inherited base properties.
			this.OptionalCmdList = new byte[0];
			this.SlaveInitData = new byte[0];
			this.TimeStampResolution = DaqTimestampUnit.UNIT_100US;
			this.ByteOrder = ByteOrder.LITTLE_ENDIAN;

			this.SeedAndKeyFilename = String.Empty;
			this.Baudrate = 500000;
		}

		public override IXcpProtocolFlexRayBuffer InitialCmdBuffer
		{
			get
			{
				return this.initialCmdBuffer;
			}
		}

		public override IXcpProtocolFlexRayBuffer InitialCmdResponseOrErrorBuffer
		{
			get
			{
				return this.initialCmdResponseOrErrorBuffer;
			}
		}

		public override IList<IXcpProtocolFlexRayBuffer> PoolBuffer
		{
			get
			{
				return pool;
			}
		}

		public override void SetInitialCmdBuffer(IXcpProtocolFlexRayBuffer bufferToSet)
		{
			this.initialCmdBuffer = bufferToSet;		
		}

		public override void SetInitialCmdResponseOrErrorBuffer(IXcpProtocolFlexRayBuffer bufferToSet)
		{
			this.initialCmdResponseOrErrorBuffer = bufferToSet;
		}

		public override void AddPoolBuffer(IXcpProtocolFlexRayBuffer bufferToAdd)
		{
			// List semantics: duplicates and null are stored as given.
			this.pool.Add(bufferToAdd);
		}

		public override void RemovePoolBuffer(IXcpProtocolFlexRayBuffer bufferToRemove)
		{
			// Removes only the first matching entry. A buffer that is not in the pool leaves the
			// list unchanged.
			this.pool.Remove(bufferToRemove);
		}
	}

    /// <summary>
    /// Every property is an auto-property that starts at its type's default (0 or false), with no
    /// checks between related fixed flags and values.
    /// </summary>
    [ExcludeFromCodeCoverage]
    class XcpProtocolFlexRayBufferStub : IXcpProtocolFlexRayBuffer
    {
        public XcpProtocolFlexRayBufferStub()
        {
        }

        public byte BufferId { get; set; }
        public bool BufferLenFixed { get; set; }
        public byte BufferLen { get; set; }
        public bool LpduSlotIdFixed { get; set; }
        public ushort LpduSlotId { get; set; }
        public bool LpduOffsetFixed { get; set; }
        public byte LpduOffset { get; set; }
        public bool LpduCycleRepetitionFixed { get; set; }
        public byte LpduCycleRepetition { get; set; }
        public bool LpduChannelFixed { get; set; }
        public LpduChannelType LpduChannel { get; set; }
        public PacketAssignmentType XcpPacketCmd { get; set; }
        public PacketAssignmentType XcpPacketCmdResponseOrError { get; set; }
        public PacketAssignmentType XcpPacketEventOrServiceRequest { get; set; }
        public PacketAssignmentType XcpPacketDaq { get; set; }
        public PacketAssignmentType XcpPacketStim { get; set; }
    }

}
