/*
 * Colours a resource's text from a string value: any non-empty string gives a red brush, while
 * null, empty or non-string input gives white.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace lanvoto.core.Converters
{
    /// <summary>
    /// 用户资源，当资源不存在时，颜色显示为红色
    /// </summary>
    public class MyResForegroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            string val = value is string ? (String)value : "";
            // A non-empty string, whatever its content, selects red.
            if (!string.IsNullOrEmpty(val))
            {
                return new SolidColorBrush(Colors.Red);
            }
            return new SolidColorBrush(Colors.White);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
