/*
 * Inverts a Visibility for bindings: Visible becomes Collapsed, and Collapsed or Hidden becomes
 * Visible.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace lanvoto.reader.Converters
{
    [ValueConversion(typeof(Visibility), typeof(Visibility))]
    internal class RevertVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Shared instance that XAML can reach through x:Static without declaring a resource.
        /// </summary>
        public static RevertVisibilityConverter Instance = new RevertVisibilityConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws if the bound value is not a Visibility.
            return ((Visibility)value == Visibility.Visible) ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
