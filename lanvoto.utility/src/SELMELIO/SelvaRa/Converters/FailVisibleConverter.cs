/*
 * Maps a boolean to visibility for one-way WPF bindings: true hides the element but keeps its
 * layout space, false shows it, and converting back yields null.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace SELMELIO.SelvaRa.Converters
{
    public class FailVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
                                  object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed bool; null or any other type throws on the unboxing cast.
            if (((bool)value) == true)
            {
                return Visibility.Hidden;
            }
            else
            {
                return Visibility.Visible;
            }
        }
        public object ConvertBack(object value, Type targetType,
                                  object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
