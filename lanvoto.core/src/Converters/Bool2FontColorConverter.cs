/*
 * Turns a bound boolean into a text brush: true gives a fixed RGB brush and anything else gives
 * white, so null, non-bool or false input all fall back to white.
 */
using SELMELIO.Logs;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace lanvoto.core.Converters
{
    /// <summary>
    /// Bool值转换为为字体颜色
    /// </summary>
    public class Bool2FontColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The pattern test makes null or any non-bool value count as false instead of throwing
            // on the cast.
            bool val = value is bool? ((System.Nullable<System.Boolean>)value).Value : false;
            if (val)
            {
                return new SolidColorBrush(Color.FromRgb(13, 163, 238));
            }
            return new SolidColorBrush(Colors.White);
        }

        /// <summary>
        /// No conversion back to bool happens; the incoming value is returned unchanged.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
