using System.Linq;

using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Types;
using CALVETIX.Shared.Types.Validation;

namespace EldeLio
{
	public class SignalCustom : TriggerConfigForSignal
	{
		public SignalCustom() : base(null, null, null, null, TriggerSelectionOptions.Selectable) { }

		/// <summary>
		/// This is the range for hardware channel numbers. The search below stops before Max, so
		/// 60000 is never auto-assigned.
		/// </summary>
		protected enum ChannelNumberLimit : ushort
		{
			//type is set to ushort to minimize required type casting
			Min = 1,
			Max = 60000,
		}

		/// <summary>
		/// Indicates whether the channel number should be auto initialized to the next avaialble one.
		/// </summary>
		public bool InitializeChannelNumber
		{
			get { return (bool)MalNode.ReadParameterValue("InitializeChannelNumber", false); }
			set { MalNode.WriteParameterValue("InitializeChannelNumber", value); }
		}

		/// <summary>
		/// Indicates the channelnumber in the actual hardware channel
		/// </summary>
		public ushort ChannelNumber
		{
			// This reads as 1 when the parameter is missing.
			get { return (ushort)MalNode.ReadParameterValue("chnum", (ushort)1); }
			set { MalNode.WriteParameterValue("chnum", value); }
		}

		/// <summary>
		/// Indicates whether the signal supports sensor supply voltage modification.
		/// </summary>
		public bool SupportsSensorSupplyVoltage
		{
			get { return MalNode.TypeName != "SignalAnalogVoltageBarros"; }
		}

		public override void InitAfterUserCreate()
		{
			base.InitAfterUserCreate();
			ModifyHardwareChannelNumber();
			ModifyName(LoggerObject.NodeSearchMode.Signals);
		}

		/// <summary>
		/// This version always reports Ok.
		/// </summary>
		public virtual ConfigurationState CheckHardwareChannelNumberAlreadyAssigned()
		{
			var state = ConfigurationState.Ok;

			return state;
		}

		public override ConfigurationState CheckConfiguration()
		{
			var state = ConfigurationState.Ok;
			state |= base.CheckConfiguration();
			state |= CheckHardwareChannelNumberAlreadyAssigned();
			return state;
		}

		protected virtual void ModifyHardwareChannelNumber()
		{
			//Auto assign a non existing chnum
			var channels = this.MalNode.ParentMalNode.GetChannelList();
			// The search starts at the current number and takes the first one that no sibling with
			// InitializeChannelNumber false already holds. Siblings still waiting for
			// initialization do not block a number. If every number up to 59999 is taken, both
			// values stay unchanged.
			for (ushort i = ChannelNumber; i < (ushort)ChannelNumberLimit.Max; i++)
			{
				if (channels.Any(x => !((SignalCustom)x.Extension).InitializeChannelNumber && i == ((SignalCustom)x.Extension).ChannelNumber) == false)
				{
					ChannelNumber = i;
					InitializeChannelNumber = false;
					break;
				}
			}
		}

		public override bool CanExport()
		{
			if (MalNode is IMalSignal == false)
			{
				return false;
			}

			return base.CanExport();
		}
	}
}
