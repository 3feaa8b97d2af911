// Stand-in for the host's CALVETIX.Shared.Types.SpecialTask and SpecialTaskExtension: the names and calls the plug-in uses.
namespace CALVETIX.Shared.Types
{
    // 0 is "no special task" (a channel's default); names of one task from different revisions share its value.
    public enum SpecialTask
    {
        Longitude = 1,
        LONGITUDE = Longitude,
        GpsLongitudeLambdaCTR = Longitude,
        Latitude = 2,
        LATITUDE = Latitude,
        GpsLatitudePhiCTR = Latitude,
        Altitude = 3,
        ELEVATION = Altitude,
        GpsDateTimeUtcCTR2000 = 4,
        Vin = 5,
        Odo = 6,
        Form_Date_Day = 7,
        Form_Date_Month = 8,
        Form_Date_Year = 9,
        Form_Time_Hour = 10,
        Form_Time_Minute = 11,
        Form_Time_Second = 12
    }

    public static class SpecialTaskExtension
    {
        /// <summary>The name of the task as the host shows it.</summary>
        public static string GetTaskName(SpecialTask task)
        {
            switch (task)
            {
                case SpecialTask.Longitude: return "GPS longitude";
                case SpecialTask.Latitude: return "GPS latitude";
                case SpecialTask.Altitude: return "GPS altitude";
                case SpecialTask.GpsDateTimeUtcCTR2000: return "GPS date/time (UTC)";
                case SpecialTask.Vin: return "VIN";
                case SpecialTask.Odo: return "Odometer";
                case SpecialTask.Form_Date_Day: return "Date: day";
                case SpecialTask.Form_Date_Month: return "Date: month";
                case SpecialTask.Form_Date_Year: return "Date: year";
                case SpecialTask.Form_Time_Hour: return "Time: hour";
                case SpecialTask.Form_Time_Minute: return "Time: minute";
                case SpecialTask.Form_Time_Second: return "Time: second";
                default: return string.Empty;
            }
        }
    }
}
