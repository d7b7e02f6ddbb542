/*
 * Maps an integer audit state to an image path for WPF binding: state 0 yields null so no image
 * shows, states 1 and 2 yield pack-relative image paths, and ConvertBack always returns null.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;

namespace lanvoto.reader.Converters
{
    public class AuditStateImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast needs a boxed int; any other value type, or null, throws here.
            int state = (int)value;
            string resUri = string.Empty;
            switch (state)
            {
                case 0:
                    return null;
                case 1:
                    resUri = "/lanvoto.reader;component/Resources/Images/audited.png";
                    break;
                case 2:
                    resUri = "/lanvoto.reader;component/Resources/Images/nopass.png";
                    break;
            }
            // Any state other than 0, 1 or 2 falls through the switch and returns resUri unchanged
            // from its initial value.
            return resUri;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) 
        {
            return null;
        }
    }
}
