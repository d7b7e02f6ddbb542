using Newtonsoft.Json;
using System;

namespace IxneRix.Common
{
    public static class ObjExtension
    {
        public static long ToTicks(this DateTime obj)
        {
            DateTime dtStart = TimeZoneInfo.ConvertTime(new System.DateTime(1970, 1, 1, 8, 0, 0, 0), TimeZoneInfo.Local);
            return (obj.Ticks - dtStart.Ticks) / 10000;
        }
        public static DateTime TicksToDate(string time)
        {
            long t = Convert.ToInt64(time);
            DateTime dtStart = TimeZoneInfo.ConvertTime(new System.DateTime(1970, 1, 1, 8, 0, 0, 0), TimeZoneInfo.Local);
            return new DateTime(t * 10000 + dtStart.Ticks);
        }

        //DateTime转换为年月日时分秒.毫秒
        public static string ToYMDHMSF(this DateTime dt)
        {
            return dt.ToString("yyyy-MM-dd HH:mm:ss.fff");
        }

        //DateTime转换为年月日时分秒
        public static string ToYMDHMS(this DateTime dt)
        {
            return dt.ToString("yyyy-MM-dd HH:mm:ss");
        }

        //DateTime转换为年月日时分秒编码 20170308163426
        public static string ToYMDHMSCode(this DateTime dt)
        {
            return dt.ToString("yyyyMMddHHmmss");
        }

        public static string ToJson(this object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
