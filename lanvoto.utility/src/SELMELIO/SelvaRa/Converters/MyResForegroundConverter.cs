/*
 * Picks the text brush for a list item from its ExChangeEnum state: Done gets white text, while
 * Sending and every other value fall back to dark grey (RGB 51, 51, 51), and converting back
 * yields null.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using SELMELIO.SelvaRa.Paramter;

namespace SELMELIO.SelvaRa.Converters
{
    /// <summary>
    /// 私有资源中，备课，复习页的ListViewItem状态设置
    /// </summary>
    public class MyResForegroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
                                  object parameter, System.Globalization.CultureInfo culture)
        {
            var result = new SolidColorBrush(Color.FromRgb(51, 51, 51));
            // The value must be a boxed ExChangeEnum, since null throws when unboxed; a new brush
            // is created on every call.
            switch ((ExChangeEnum)value)
            {
                case ExChangeEnum.Sending:
                    result = new SolidColorBrush(Color.FromRgb(51, 51, 51));
                    break;
                case ExChangeEnum.Done:
                    result = new SolidColorBrush(Colors.White);
                    break;
            }
            return result;
        }
        public object ConvertBack(object value, Type targetType,
                                  object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
