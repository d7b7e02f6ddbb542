/*
 * Picks one of two image paths from a boolean flag: true gives the import-result image and false,
 * null or non-bool input gives the selected image.
 */
using SELMELIO.Logs;
using System;
using System.Windows;
using System.Windows.Data;

namespace lanvoto.core.Converters
{
    /// <summary>
    /// 导入资源，如果失败显示失败标志，否则，显示选中标志
    /// </summary>
    public class FailVisibleConverter : IValueConverter
    {
        /// <summary>
        /// Returns the path as a string, so the binding target must accept a path string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool val = value is bool? ((System.Nullable<System.Boolean>)value).Value : false;
            if(val) {
                return "/lanvoto.core;component/Images/classroom/ImportResultButton.png";
            }
            return "/lanvoto.core;component/Images/classroom/selected.png";
        }

        /// <summary>
        /// Only one-way use is supported; converting back yields null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
