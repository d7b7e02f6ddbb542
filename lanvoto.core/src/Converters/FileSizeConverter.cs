/*
 * Formats a byte count as text, in megabytes above 1 MB and in kilobytes otherwise, rounded to two
 * decimals. Any value that is not a boxed long counts as 0 bytes.
 */
using System;
using System.Windows.Data;

namespace lanvoto.core.Converters
{
    /// <summary>
    /// 文件大小转化器
    /// </summary>
    public class FileSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            long fileSize = 0;
            if (value is long)
            {
                fileSize = (long)value;
            }
            // For example, 2,621,440 bytes gives 2.5, which is above 1, so the result is "2.5 M".
            double result = fileSize * 1.0 / (1024 * 1024);
            if (result > 1) {
                return Math.Round(result,2) + " M"; 
            }
            // For example, exactly 1,048,576 bytes gives a ratio of 1, which is not above 1, so
            // the result is "1024 KB"; an int or null value gives "0 KB".
            return Math.Round(fileSize * 1.0 / (1024), 2) + " KB";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
