/*
 * Writes one CCP measurement signal as a "ccp" block in the datalog configuration. CanExport
 * checks that the signal, its DAQ list and its protocol node have the CCP interfaces that DoExport
 * casts to, so DoExport runs only on nodes that pass those checks. Whether the DAQ list is
 * display-only decides between two outputs: naming the DAQ list, or writing an update rate plus
 * trigger settings. The compute method comes from the manager owned by the parent protocol's
 * EcuProtocolCcp extension, which all signals of that station share.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Types;
using EldeLio.Configuration.Properties;

namespace EldeLio
{
	public class CcpChannel : ChannelBaseCcpXcp, ITriggerConfiguration, ISignalCheckConfiguration
	{
		/// <summary>
		/// Base checks run first. Each later check matches a cast in DoExport, so a failing check
		/// returns false instead of letting DoExport throw.
		/// </summary>
		public override bool CanExport()
		{
			if (!base.CanExport())
			{
				return false;
			}
			if (!(this.MalNode is IMalSignalCcp))
			{
				return false;
			}
			if (!(this.DaqListNode is IMalDaqListCcp))
			{
				return false;
			}
			if (!(this.ProtocolNode is IMalProtocol))
			{
				return false;
			}
			return true;
		}

		public override string DoExport(DatalogConfigurationWriter iw, IMalNode malNode)
		{
			// Writes nothing and returns empty when the checks fail. Success also returns empty,
			// so the return value never carries an error.
			if (!this.CanExport())
			{
				return string.Empty;
			}
			IMalSignalCcp malSignalCcp = (IMalSignalCcp)this.MalNode;
			IMalDaqListCcp malDaqListCcp = (IMalDaqListCcp)this.DaqListNode;
			this.MalNode.SetCurrentOperation(Resources.CurrentOperationExportingCcp);
			iw.WriteOpenTag("ccp");
			iw.WriteParameter("name", malNode.Name, DatalogParameterType.String);
			iw.WriteParameter("namespace", this.NamespacePath, DatalogParameterType.StringWithoutInvComma);
			iw.WriteParameter("desc", malNode.Comment, DatalogParameterType.String);
			iw.WriteParameter("unit", malSignalCcp.PhysicalUnit, DatalogParameterType.String);
			iw.WriteParameter("source", this.Source, DatalogParameterType.String);
			iw.WriteParameter("station", this.StationNode.Name, DatalogParameterType.String);
			// EcuProtocolCcp does not export display-only lists as DAQ lists. A signal in such a
			// list therefore names no daqlist and gets an update rate and its own trigger block
			// further down.
			if (malDaqListCcp.DaqType != DaqListType.DISPLAY_ONLY)
			{
				iw.WriteParameter("daqlist", this.DaqListNode.Name, DatalogParameterType.String);
			}
			EcuProtocolCcp ecuProtocolCcp = (EcuProtocolCcp)this.ProtocolNode.Extension;
			// Registers or updates this signal's method in the station's shared manager, and its
			// string form is written as the reference.
			CompuMethodBase compuMethod = ecuProtocolCcp.ComputeMethodsManager.Update(malSignalCcp);
			iw.WriteParameter("compumethod", compuMethod.ToString(), DatalogParameterType.String);
			iw.WriteParameter("mta_ext", malSignalCcp.AddressExt, DatalogParameterType.Integer);
			iw.WriteParameter("mta", malSignalCcp.Address, DatalogParameterType.IntegerHex);
			// Rounds the bit count up to whole bytes: 12 bits gives (11 >> 3) + 1 = 2, 8 bits
			// gives 1, and 0 bits gives (-1 >> 3) + 1 = 0.
			iw.WriteParameter("num_bytes", ((int)malSignalCcp.BitCount - 1 >> 3) + 1, DatalogParameterType.Integer);
			iw.WriteParameter("byteorder", this.GetDatalogByteOrderName(malSignalCcp.ByteOrder), DatalogParameterType.StringWithoutInvComma);
			iw.WriteParameter("signed", malSignalCcp.DataType, DatalogParameterType.DataType);
			if (malDaqListCcp.DaqType == DaqListType.DISPLAY_ONLY)
			{
				iw.WriteParameter("updaterate", this.MalNode.SampleRate, DatalogParameterType.Double);
			}
			iw.WriteParameter("bitmask", malSignalCcp.BitMask, DatalogParameterType.UlongHex);
			// Only the three listed modes write a shift_type, and right shift also writes
			// sign_extend.
			switch (malSignalCcp.BitOperationMode)
			{
			case BitOperationMode.DEACTIVATED:
				iw.WriteParameter("shift_type", "default", DatalogParameterType.StringWithoutInvComma);
				break;
			case BitOperationMode.LEFT_SHIFT:
				iw.WriteParameter("shift_type", "left", DatalogParameterType.StringWithoutInvComma);
				iw.WriteParameter("shift_length", malSignalCcp.ShiftCount, DatalogParameterType.Uint);
				break;
			case BitOperationMode.RIGHT_SHIFT:
				iw.WriteParameter("shift_type", "right", DatalogParameterType.StringWithoutInvComma);
				iw.WriteParameter("shift_length", malSignalCcp.ShiftCount, DatalogParameterType.Uint);
				iw.WriteParameter("sign_extend", malSignalCcp.SignExtend, DatalogParameterType.Bool);
				break;
			}
			this.DoExportTimeout(iw, malNode);
			if (malDaqListCcp.DaqType == DaqListType.DISPLAY_ONLY)
			{
				this.DoExportTriggerConfig(iw);
			}
			Signal.DoExportPersistence(malNode, iw);
			if (this.ShouldDecimalPlacesBeWritten())
			{
				iw.WriteParameter("decimal_places", this.GetDecimalPlaces(), DatalogParameterType.Integer);
			}
			iw.WriteParameter("signalnumber", malNode, DatalogParameterType.StringWithoutInvComma);
			this.DoExportValidRanges(iw);
			this.DoExportSignalCheckSettings(iw);
			iw.WriteCloseTag("ccp");
			return string.Empty;
		}
	}
}
