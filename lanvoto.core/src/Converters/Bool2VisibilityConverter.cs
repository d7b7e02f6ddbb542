/*
 * Maps a boolean to Visibility and back: true gives Visible, and false, null or non-bool input
 * gives Hidden, which keeps the element's layout space.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace lanvoto.core.Converters
{
    /// <summary>
    /// Bool转化成Visibility
    /// </summary>
    public class Bool2VisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool val = value is bool? ((System.Nullable<System.Boolean>)value).Value : false;
            return val ? Visibility.Visible : Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Visibility.Visible maps back to true; Collapsed, Hidden and non-Visibility
            // input all give false.
            Visibility visible = value is Visibility ? (Visibility)value : Visibility.Hidden;
            return visible == Visibility.Visible;
        }
    }
}
