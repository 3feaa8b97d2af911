/*
 * Holds the CAN transport settings for an XCP protocol on top of the shared XcpProtocolStub state.
 * The constructor stores the given CAN layer object as the protocol's transport layer.
 * TransferPropertiesAndChildrenToProtocol empties this object's DAQ lists and calibration pages
 * into another protocol. IsPropertyEditable adds four CAN-specific property names to the base
 * editability check.
 */
#pragma warning disable

using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
	[ExcludeFromCodeCoverage]
	public class XcpProtocolCanStub : XcpProtocolStub, IXcpProtocolImporter, IXcpProtocolCan
	{
		private uint canIdMaster = 0;
		private uint canIdSlave = 0;
		private bool maxDlcRequired = false;

		private const string PROPERTY_BAUDRATE = "BaudRate";
		private const string PROPERTY_CAN_ID_MASTER = "CanIDMaster";
		private const string PROPERTY_CAN_ID_SLAVE = "CanIDSlave";
		private const string PROPERTY_MAX_DLC_REQUIRED = "MaxDlcRequired";
		/// <summary>
		/// Starts at 80.0 and can only be replaced through SamplePoint, which accepts positive
		/// values only.
		/// </summary>
		private double samplepoint = 80.0;

		public XcpProtocolCanStub(XcpProtocolCanTranslayerStub layer)
		{
			this.transportLayer = layer;
		}

		#region IXcpProtocolCan Members

		public double SamplePoint
		{
			get { return samplepoint; }
			set
			{
				// Zero and negative values are silently ignored. For example, setting -5.0 right
				// after construction leaves SamplePoint at 80.0.
				if (value > 0.0)
					samplepoint = value;
			}
		}

		public uint CanIDMaster
		{
			get { return canIdMaster; }
			set
			{
				canIdMaster = value;
			}
		}

		public uint CanIDSlave
		{
			get { return canIdSlave; }
			set
			{
				canIdSlave = value;
			}
		}

		public bool MaxDlcRequired
		{
			get { return maxDlcRequired; }
			set { maxDlcRequired = value; }
		}

		public byte BtlCycles { get; set; }

		public byte Sjw { get; set; }

		#endregion

		#region IXcpProtocolCanTransLayer Members

		/// <summary>
		/// "MaxBusLoad" is not made editable by the override below, so IsPropertyEditable falls
		/// through to the base and returns false for it.
		/// </summary>
		public double MaxBusLoad { get; set; }

		#endregion

		#region IProtocol Implementierung

		public void TransferPropertiesAndChildrenToProtocol(IXcpProtocol destinationProtocol)
		{
			// Always takes index 0 because RemoveDaqList shrinks the collection, and the loop ends
			// once it is empty. Each list is detached first, which clears its Parent. Its Parent
			// is then pointed at the destination before the list is added there.
			while (this.xcpDaqList.Count > 0)
			{
				IXcpDaqList daqListX = this.xcpDaqList[0] as IXcpDaqList;
				if (daqListX != null)
				{
					this.RemoveDaqList(daqListX);

					daqListX.Parent = destinationProtocol;
					destinationProtocol.AddDaqList(daqListX);
				}
			}
			// Same draining pattern for calibration pages. When both loops finish, this object
			// holds no DAQ lists and no pages.
			while (this.calibrationPages.Count > 0)
			{
				IXcpCalibrationPage calibrationPageX = this.calibrationPages[0] as IXcpCalibrationPage;
				if (calibrationPageX != null)
				{
					this.RemoveCalibrationPage(calibrationPageX);

					calibrationPageX.Parent = destinationProtocol;
					destinationProtocol.AddCalibrationPage(calibrationPageX);
				}
			}
		}

		public override bool IsPropertyEditable(string propertyType)
		{
			// Example: "CanIDMaster" returns true here. "MaxBusLoad" falls to the base switch and
			// returns false. An unknown name makes the base throw NotImplementedException.
			if (propertyType == PROPERTY_BAUDRATE || propertyType == PROPERTY_CAN_ID_MASTER || propertyType == PROPERTY_CAN_ID_SLAVE || propertyType == PROPERTY_MAX_DLC_REQUIRED)
			{
				return true;
			}
			return base.IsPropertyEditable(propertyType);
		}
		#endregion

	}

}
