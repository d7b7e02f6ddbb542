using System;
using System.Globalization;

namespace SELMELIO.Utilities
{
    public static class StringUtil
    {
        /// <summary>把值转为T；值为null或无法转换时返回defaultValue</summary>
        public static T To<T>(object value, T defaultValue)
        {
            if (value == null || value is DBNull)
            {
                return defaultValue;
            }
            try
            {
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
    }
}
