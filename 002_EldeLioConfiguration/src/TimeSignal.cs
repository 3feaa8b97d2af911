/*
 * Configures time channels: the export type is "time" and the subtype is chosen from the node's
 * type name. Creating a date or time component channel tags it with the matching SpecialTask
 * before base initialization.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Types;

namespace EldeLio
{

	public class TimeSignal : InternalSignal
	{
		protected override string Type { get { return "time"; } }
		protected override string SubType
		{
			get
			{
				// Unknown type names give an empty subtype.
				switch (MalNode.TypeName)
				{
					case "TimeSignalAbsolute": return "absolute";
					case "TimeSignalDate": return "date";
					case "TimeSignalDateDay": return "date_day";
					case "TimeSignalDateMonth": return "date_month";
					case "TimeSignalDateYear": return "date_year";
					case "TimeSignalRelMeasBegin": return "rel_measbegin";
					case "TimeSignalRelRunBegin": return "rel_runbegin";
					case "TimeSignalTime": return "time";
					case "TimeSignalTimeHour": return "time_hour";
					case "TimeSignalTimeMinute": return "time_minute";
					case "TimeSignalTimeSecond": return "time_second";
					case "TimeSignalTimeUsec": return "time_usec";
					default: return string.Empty;
				}
			}
		}
		/// <summary>
		/// The update rate is configurable for every time channel.
		/// </summary>
		protected override bool SupportsUpdateRate() { return true; }

		public override void InitAfterUserCreate()
		{
			// Only the six single-component types (day, month, year, hour, minute, second) get a
			// SpecialTask. The absolute, date, time, microsecond and relative types go straight to
			// base initialization.
			switch (MalNode.TypeName)
			{
				case "TimeSignalDateDay":
					((IMalChannel)MalNode).SpecialTask = SpecialTask.Form_Date_Day;
					break;
				case "TimeSignalDateMonth":
					((IMalChannel)MalNode).SpecialTask = SpecialTask.Form_Date_Month;
					break;
				case "TimeSignalDateYear":
					((IMalChannel)MalNode).SpecialTask = SpecialTask.Form_Date_Year;
					break;
				case "TimeSignalTimeHour":
					((IMalChannel)MalNode).SpecialTask = SpecialTask.Form_Time_Hour;
					break;
				case "TimeSignalTimeMinute":
					((IMalChannel)MalNode).SpecialTask = SpecialTask.Form_Time_Minute;
					break;
				case "TimeSignalTimeSecond":
					((IMalChannel)MalNode).SpecialTask = SpecialTask.Form_Time_Second;
					break;
			}
			base.InitAfterUserCreate();
		}
	}
}
