/*
 * Gives PPP status channels the export type "ppp" and a subtype chosen from the node's type name.
 * On user creation it turns the status, type and bit error rate channels into verbal-table
 * channels that show resource texts for raw values. The tables are filled before base
 * initialization runs. The operator and signal strength channels get a subtype but no table.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Types;
using Properties = EldeLio.Configuration.Properties;

namespace EldeLio
{
	public class PppStatusSignal : InternalSignal
	{
		public override void InitAfterUserCreate()
		{
			switch (MalNode.TypeName)
			{
				// Each point maps one raw value (start and end equal) to a resource text; points
				// are added for 0, 1, 2, 3 and 5 only.
				case "PppStatusSignalStatus":
					((IMalChannel)MalNode).TransformationMode = TransformationMode.VerbalTable;
					((IMalChannel)MalNode).AddVerbalTablePoint(0, 0, Properties.Resources.VtabPppConnectionStatus0);
					((IMalChannel)MalNode).AddVerbalTablePoint(1, 1, Properties.Resources.VtabPppConnectionStatus1);
					((IMalChannel)MalNode).AddVerbalTablePoint(2, 2, Properties.Resources.VtabPppConnectionStatus2);
					((IMalChannel)MalNode).AddVerbalTablePoint(3, 3, Properties.Resources.VtabPppConnectionStatus3);
					((IMalChannel)MalNode).AddVerbalTablePoint(5, 5, Properties.Resources.VtabPppConnectionStatus5);
					break;
				// Raw values 1 to 7 each get their own text.
				case "PppStatusSignalType":
					((IMalChannel)MalNode).TransformationMode = TransformationMode.VerbalTable;
					((IMalChannel)MalNode).AddVerbalTablePoint(1, 1, Properties.Resources.VtabPppConnectionType1);
					((IMalChannel)MalNode).AddVerbalTablePoint(2, 2, Properties.Resources.VtabPppConnectionType2);
					((IMalChannel)MalNode).AddVerbalTablePoint(3, 3, Properties.Resources.VtabPppConnectionType3);
					((IMalChannel)MalNode).AddVerbalTablePoint(4, 4, Properties.Resources.VtabPppConnectionType4);
					((IMalChannel)MalNode).AddVerbalTablePoint(5, 5, Properties.Resources.VtabPppConnectionType5);
					((IMalChannel)MalNode).AddVerbalTablePoint(6, 6, Properties.Resources.VtabPppConnectionType6);
					((IMalChannel)MalNode).AddVerbalTablePoint(7, 7, Properties.Resources.VtabPppConnectionType7);
					break;
				// Raw values 0 to 7 each get their own text.
				case "PppStatusSignalBitErrorRate":
					((IMalChannel)MalNode).TransformationMode = TransformationMode.VerbalTable;
					((IMalChannel)MalNode).AddVerbalTablePoint(0, 0, Properties.Resources.VtabPppBitRateError0);
					((IMalChannel)MalNode).AddVerbalTablePoint(1, 1, Properties.Resources.VtabPppBitRateError1);
					((IMalChannel)MalNode).AddVerbalTablePoint(2, 2, Properties.Resources.VtabPppBitRateError2);
					((IMalChannel)MalNode).AddVerbalTablePoint(3, 3, Properties.Resources.VtabPppBitRateError3);
					((IMalChannel)MalNode).AddVerbalTablePoint(4, 4, Properties.Resources.VtabPppBitRateError4);
					((IMalChannel)MalNode).AddVerbalTablePoint(5, 5, Properties.Resources.VtabPppBitRateError5);
					((IMalChannel)MalNode).AddVerbalTablePoint(6, 6, Properties.Resources.VtabPppBitRateError6);
					((IMalChannel)MalNode).AddVerbalTablePoint(7, 7, Properties.Resources.VtabPppBitRateError7);
					break;
			}
			// Runs after the switch, so type names not listed above reach base initialization with
			// their transformation left as it was.
			base.InitAfterUserCreate();
		}

		protected override string Type { get { return "ppp"; } }
		protected override string SubType
		{
			get
			{
				// An unknown type name yields an empty subtype rather than an exception. For
				// example, a node typed PppStatusSignalOperator exports as type ppp, subtype
				// operator.
				switch (MalNode.TypeName)
				{
					case "PppStatusSignalBitErrorRate": return "bit_error_rate";
					case "PppStatusSignalOperator": return "operator";
					case "PppStatusSignalStatus": return "status";
					case "PppStatusSignalStrength": return "signal_strength";
					case "PppStatusSignalType": return "type";
					default: return string.Empty;
				}
			}
		}
	}
}
