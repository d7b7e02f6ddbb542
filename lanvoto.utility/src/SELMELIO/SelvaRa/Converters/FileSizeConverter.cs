/*
 * Formats a byte count as whole kilobytes with a KB suffix for display, and converting back yields
 * null.
 */
using System;
using System.Windows.Data;

namespace SELMELIO.SelvaRa.Converters
{
    public class FileSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
                                  object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed int. Bytes / 1024 is rounded half away from zero, so 1536
            // gives 1.5 and then "2KB", 1535 gives "1KB", and 0 gives "0KB".
            double nValue = (int)Math.Round(((int)value) / 1024.0, 0, MidpointRounding.AwayFromZero);
            return nValue.ToString() + "KB";
        }
        public object ConvertBack(object value, Type targetType,
                                  object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
