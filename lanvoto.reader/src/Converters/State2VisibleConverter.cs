/*
 * Shows an element only while the string form of the bound state is "0"; null and every other
 * value collapse it, and ConvertBack returns null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace lanvoto.reader.Converters
{
    public class State2VisibleConverter : IValueConverter
    {
        #region IValueConverter Members
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return Visibility.Collapsed;
            }

            // Comparing ToString lets both an int 0 and a string "0" match.
            if (value.ToString() == "0")
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
        #endregion
    }
}
