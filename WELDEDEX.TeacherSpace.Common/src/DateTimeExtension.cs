/*
 * Converts between DateTime and 13-digit millisecond counts measured from 1970-01-01 08:00 local
 * clock time, and formats dates as fixed text patterns.
 */
using System;

namespace WELDEDEX.TeacherSpace.Common
{
    public static class DateTimeExtension
    {
        public static long ToTicks(this DateTime obj)
        {
            DateTime UTCBaseTime = TimeZoneInfo.ConvertTime(new DateTime(1970, 1, 1, 8, 0, 0, 0), TimeZoneInfo.Local);
            // Ticks are 100 ns each, so dividing by 10000 gives milliseconds; for example, one
            // second after the base is 10,000,000 ticks, which becomes 1000.
            long tricks = (obj.Ticks - UTCBaseTime.Ticks) / 10000;   //除10000调整为13位
            return tricks;
        }

        public static DateTime TicksToDate(string time)
        {
            DateTime UTCBaseTime = TimeZoneInfo.ConvertTime(new DateTime(1970, 1, 1, 8, 0, 0, 0), TimeZoneInfo.Local);
            // Inverse of ToTicks: the text is parsed as milliseconds, scaled back by 10000 and
            // added to the base; non-numeric text throws.
            DateTime dt = new DateTime(Convert.ToInt64(time) * 10000 + UTCBaseTime.Ticks);
            return dt;
        }

        public static string ToYMDHMSF(this DateTime dt)
        {
            return dt.ToString("yyyy-MM-dd HH:mm:ss.fff");
        }

        public static string ToYMDHMS(this DateTime dt)
        {
            return dt.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public static string ToYMDHMSCode(this DateTime dt)
        {
            return dt.ToString("yyyyMMddHHmmss");
        }
    }
}
