/*
 * Writes one XCP measurement signal as an "xcp" block in the datalog configuration, in the same
 * order as the CCP channel export. For a signal in a predefined DAQ list, it finds the signal
 * inside that list's ODTs and writes the ODT number and byte position instead of a memory address.
 * CanExport checks every interface that DoExport casts to, including the predefined-list interface
 * when the list reports itself as predefined. Whether the general timeout applies is controlled by
 * an option.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Types;
using System;
using EldeLio.Configuration.Properties;

namespace EldeLio
{
	public class XcpChannel : ChannelBaseCcpXcp
	{
		/// <summary>
		/// The option disables the timeout, so it is negated here.
		/// </summary>
		protected override bool GeneralTimeoutActivated()
		{
			return !this.Option_DisableGeneralTimeoutForXcpSignals;
		}

		public override bool CanExport()
		{
			if (!base.CanExport())
			{
				return false;
			}
			if (!(this.MalNode is IMalSignalXcp))
			{
				return false;
			}
			IMalDaqListXcp malDaqListXcp = this.DaqListNode as IMalDaqListXcp;
			if (malDaqListXcp == null)
			{
				return false;
			}
			// A list flagged as predefined must also implement the predefined interface, because
			// DoExport casts to it to read the ODTs.
			if (malDaqListXcp.IsPredefined && !(this.DaqListNode is IMalDaqListXcpPredefined))
			{
				return false;
			}
			if (!(this.ProtocolNode is IMalProtocolXcp))
			{
				return false;
			}
			return true;
		}

		public override string DoExport(DatalogConfigurationWriter iw, IMalNode malNode)
		{
			if (!this.CanExport())
			{
				return string.Empty;
			}
			IMalSignalXcp malSignalXcp = (IMalSignalXcp)this.MalNode;
			IMalDaqListXcp malDaqListXcp = (IMalDaqListXcp)this.DaqListNode;
			this.MalNode.SetCurrentOperation(Resources.CurrentOperationExportingXcp);
			iw.WriteOpenTag("xcp");
			iw.WriteParameter("name", malNode.Name, DatalogParameterType.String);
			iw.WriteParameter("namespace", this.NamespacePath, DatalogParameterType.StringWithoutInvComma);
			iw.WriteParameter("desc", malNode.Comment, DatalogParameterType.String);
			iw.WriteParameter("unit", malSignalXcp.PhysicalUnit, DatalogParameterType.String);
			iw.WriteParameter("source", this.Source, DatalogParameterType.String);
			iw.WriteParameter("station", this.StationNode.Name, DatalogParameterType.String);
			if (malDaqListXcp.DaqType != DaqListType.DISPLAY_ONLY)
			{
				// Uses the name of the signal's parent node, whereas the CCP export uses
				// DaqListNode's name.
				iw.WriteParameter("daqlist", this.MalNode.ParentMalNode.Name, DatalogParameterType.String);
			}
			EcuProtocolXcp ecuProtocolXcp = (EcuProtocolXcp)this.ProtocolNode.Extension;
			CompuMethodBase compuMethod = ecuProtocolXcp.ComputeMethodsManager.Update(malSignalXcp);
			iw.WriteParameter("compumethod", compuMethod.ToString(), DatalogParameterType.String);
			if (malDaqListXcp.IsPredefined)
			{
				IMalDaqListXcpPredefined malDaqListXcpPredefined = (IMalDaqListXcpPredefined)this.DaqListNode;
				// odt_num stays -1 when no entry matches, and both values stay -1 when the list
				// has no ODTs.
				int odtNumber = -1;
				int odtPosition = -1;
				foreach (IMalOdt malOdt in malDaqListXcpPredefined.OdtList)
				{
					// The position restarts at 0 for each ODT. On a match it is the offset within
					// that ODT, and with no match it is the value reached in the last ODT.
					odtPosition = 0;
					foreach (IMalOdtEntry malOdtEntry in malOdt.OdtEntryList)
					{
						// An entry matches only when both address and address extension are equal,
						// and the first match wins.
						if (malOdtEntry.Address == malSignalXcp.Address && malOdtEntry.AddressExt == malSignalXcp.AddressExt)
						{
							odtNumber = malOdt.Number;
							break;
						}
						odtPosition += malOdtEntry.Size;
						// After each entry the position grows by the entry's size, plus the
						// remainder of that sum modulo the DAQ entry granularity. With granularity
						// 1 the remainder is always 0, so entries of sizes 2 and 4 put the next
						// entry at position 6.
						int granularityRemainder = odtPosition % ((IMalProtocolXcp)this.ProtocolNode).GranularityOdtEntrySizeDaq;
						odtPosition += granularityRemainder;
					}
					if (odtNumber >= 0)
					{
						break;
					}
				}
				iw.WriteParameter("odt_num", odtNumber, DatalogParameterType.Integer);
				iw.WriteParameter("odt_pos", odtPosition, DatalogParameterType.Integer);
			}
			else
			{
				iw.WriteParameter("mta_ext", malSignalXcp.AddressExt, DatalogParameterType.Integer);
				iw.WriteParameter("mta", malSignalXcp.Address, DatalogParameterType.IntegerHex);
			}
			// Same byte rounding as for CCP: 16 bits gives (15 >> 3) + 1 = 2.
			iw.WriteParameter("num_bytes", ((int)malSignalXcp.BitCount - 1 >> 3) + 1, DatalogParameterType.Integer);
			iw.WriteParameter("byteorder", this.GetDatalogByteOrderName(malSignalXcp.ByteOrder), DatalogParameterType.StringWithoutInvComma);
			iw.WriteParameter("signed", malSignalXcp.DataType, DatalogParameterType.DataType);
			if (malDaqListXcp.DaqType == DaqListType.DISPLAY_ONLY)
			{
				iw.WriteParameter("updaterate", this.MalNode.SampleRate, DatalogParameterType.Double);
			}
			iw.WriteParameter("bitmask", malSignalXcp.BitMask, DatalogParameterType.UlongHex);
			switch (malSignalXcp.BitOperationMode)
			{
			case CALVETIX.Shared.Types.BitOperationMode.DEACTIVATED:
				iw.WriteParameter("shift_type", "default", DatalogParameterType.StringWithoutInvComma);
				break;
			case CALVETIX.Shared.Types.BitOperationMode.LEFT_SHIFT:
				iw.WriteParameter("shift_type", "left", DatalogParameterType.StringWithoutInvComma);
				iw.WriteParameter("shift_length", malSignalXcp.ShiftCount, DatalogParameterType.Uint);
				break;
			case CALVETIX.Shared.Types.BitOperationMode.RIGHT_SHIFT:
				iw.WriteParameter("shift_type", "right", DatalogParameterType.StringWithoutInvComma);
				iw.WriteParameter("shift_length", malSignalXcp.ShiftCount, DatalogParameterType.Uint);
				iw.WriteParameter("sign_extend", malSignalXcp.SignExtend, DatalogParameterType.Bool);
				break;
			}
			this.DoExportTimeout(iw, malNode);
			if (malDaqListXcp.DaqType == DaqListType.DISPLAY_ONLY)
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
			iw.WriteCloseTag("xcp");
			return string.Empty;
		}
	}
}
