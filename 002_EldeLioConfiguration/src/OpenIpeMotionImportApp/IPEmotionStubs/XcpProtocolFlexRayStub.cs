/*
 * Adds FlexRay settings to the shared XCP protocol state. The command buffer, the response/error
 * buffer and the pool buffers are reached by forwarding each buffer member to the transport layer
 * object, cast to IXcpProtocolFlexRay. The layer passed to the second constructor is the FlexRay
 * layer stub, which overrides these same members to keep the buffers itself, so the forwarding
 * stops there. IsPropertyEditable marks six FlexRay names editable and defers every other name to
 * the base check.
 */
#pragma warning disable

using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.Types;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
	[ExcludeFromCodeCoverage]
	public class XcpProtocolFlexRayStub : XcpProtocolStub, IXcpProtocolFlexRay, IXcpProtocolTransLayer
	{
		private const string PROPERTY_CLUSTER_ID = "ClusterId";
		private const string PROPERTY_FIBEX_FILE_NAME = "FibexFileName";
		private const string PROPERTY_HEADER_FORMAT = "HeaderFormat";
		private const string PROPERTY_NAX = "Nax";
		private const string PROPERTY_PACKET_ALIGNMENT = "PacketAlignment";
		private const string PROPERTY_T1 = "T1";


		/// <summary>
		/// Leaves transportLayer null. The forwarding buffer members below need a layer, so this
		/// constructor suits subclasses that override them, as the layer stub does.
		/// </summary>
		public XcpProtocolFlexRayStub()
		{
		}

		/// <summary>
		/// The buffer members and the base transport-layer name and version all act on this layer
		/// instance.
		/// </summary>
		public XcpProtocolFlexRayStub(XcpProtocolFlexRayTranslayerStub layer)
		{
			this.transportLayer = layer;
		}


		#region IXcpProtocolFlexRay Members

		public ushort T1{ get; set; }
        public string FibexFileName { get; set; }
        public string ClusterId { get; set; }
        public byte Nax { get; set; }
		public XcpOnFlexRayHeaderFormatType HeaderFormat { get; set; }
		public PacketAlignmentType PacketAlignment { get; set; }

		public virtual IXcpProtocolFlexRayBuffer InitialCmdBuffer
		{
			get
			{
				// Reads through the layer. A buffer given to SetInitialCmdBuffer on this object
				// comes back here, because both calls reach the same layer instance.
				return (transportLayer as IXcpProtocolFlexRay).InitialCmdBuffer;
			}
		}

		public virtual IXcpProtocolFlexRayBuffer InitialCmdResponseOrErrorBuffer
		{
			get
			{
				return (transportLayer as IXcpProtocolFlexRay).InitialCmdResponseOrErrorBuffer;
			}
		}

		/// <summary>
		/// Returns the layer's own list instance, so changes made through it are seen by the layer
		/// and by later reads.
		/// </summary>
		public virtual IList<IXcpProtocolFlexRayBuffer> PoolBuffer
		{
			get
			{
				return (transportLayer as IXcpProtocolFlexRay).PoolBuffer;
			}
		}

		public virtual void SetInitialCmdBuffer(IXcpProtocolFlexRayBuffer bufferToSet)
		{
			(transportLayer as IXcpProtocolFlexRay).SetInitialCmdBuffer(bufferToSet);
		}

		public virtual void SetInitialCmdResponseOrErrorBuffer(IXcpProtocolFlexRayBuffer bufferToSet)
		{
			(transportLayer as IXcpProtocolFlexRay).SetInitialCmdResponseOrErrorBuffer(bufferToSet);
		}

		public virtual void AddPoolBuffer(IXcpProtocolFlexRayBuffer bufferToAdd)
		{
			(transportLayer as IXcpProtocolFlexRay).AddPoolBuffer(bufferToAdd);
		}

		public virtual void RemovePoolBuffer(IXcpProtocolFlexRayBuffer bufferToRemove)
		{
			(transportLayer as IXcpProtocolFlexRay).RemovePoolBuffer(bufferToRemove);
		}

		#endregion
		
		public override bool IsPropertyEditable(string propertyType)
		{
			// Example: "Nax" returns true. "MaxBusLoad" reaches the base and returns false. A name
			// the base does not know makes it throw NotImplementedException.
			if (propertyType == PROPERTY_CLUSTER_ID ||
				propertyType == PROPERTY_FIBEX_FILE_NAME ||
				propertyType == PROPERTY_HEADER_FORMAT ||
				propertyType == PROPERTY_NAX ||
				propertyType == PROPERTY_PACKET_ALIGNMENT ||
				propertyType == PROPERTY_T1)
			{
				return true;
			}
			return base.IsPropertyEditable(propertyType);
		}

	}

}
