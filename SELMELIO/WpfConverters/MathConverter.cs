using System;
using System.Globalization;

namespace SELMELIO.WpfConverters
{
    public static class MathConverter
    {
        /// <summary>Reads a number (invariant culture first, then the current one); false when it is not one.</summary>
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
