/*
 * Configures UPS channels with the export type "ups" and a subtype taken from the node's type
 * name. On creation, the power-lost channel gets a two-entry verbal table.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Types;
using Properties = EldeLio.Configuration.Properties;

namespace EldeLio
{
	public class UpsSignal : InternalSignal
	{
		protected override string Type { get { return "ups"; } }
		protected override string SubType
		{
			get
			{
				switch (MalNode.TypeName)
				{
					case "UpsSignalCapacitatorVoltage": return "cap_voltage";
					case "UpsSignalPowerLost": return "power_lost";
					case "UpsSignalRemainingTime": return "remaining_time";
					case "UpsSignalStateOfCharge": return "charge_level";
					default: return string.Empty;
				}
			}
		}

		public override void InitAfterUserCreate()
		{
			switch (MalNode.TypeName)
			{
				// Raw 0 shows the No text and raw 1 the Yes text; other UPS types are not touched
				// here.
				case "UpsSignalPowerLost":
					((IMalChannel)MalNode).TransformationMode = TransformationMode.VerbalTable;
					((IMalChannel)MalNode).AddVerbalTablePoint(0, 0, Properties.Resources.VTabNo);
					((IMalChannel)MalNode).AddVerbalTablePoint(1, 1, Properties.Resources.VTabYes);
					break;
			}
			base.InitAfterUserCreate();
		}
	}
}
