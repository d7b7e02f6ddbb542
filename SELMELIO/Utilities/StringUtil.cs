using System;
using System.Globalization;

namespace SELMELIO.Utilities
{
    public static class StringUtil
    {
        /// <summary>The value converted to T, or defaultValue when it is null or does not convert.</summary>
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
