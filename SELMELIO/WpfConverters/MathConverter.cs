using System;
using System.Globalization;

namespace SELMELIO.WpfConverters
{
    public static class MathConverter
    {
        /// <summary>读取数字（先按固定区域性，再按当前区域性）；不是数字时返回false</summary>
        public static bool TryObjectToFloat(object value, out float result)
        {
            result = 0f;
            if (value == null)
            {
                return false;
            }
            if (value is IConvertible && !(value is string))
            {
                try
                {
                    result = Convert.ToSingle(value, CultureInfo.InvariantCulture);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            string text = value.ToString().Trim();
            return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out result)
                || float.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out result);
        }
    }
}
