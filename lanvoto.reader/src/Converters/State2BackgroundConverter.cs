/*
 * Turns an audit state into either a background colour or a status label, and the
 * ConverterParameter chooses which. Parameter "2" returns a Color struct, "0" returns a new
 * SolidColorBrush, and any other parameter returns a label string. Both colour branches use the
 * same three RGB values for states 0, 1 and 2, and Transparent for anything else. Values are
 * compared through ToString, so an int 1 and a string "1" give the same result.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows;

namespace lanvoto.reader.Converters
{
    public class State2BackgroundConverter : IValueConverter
    {
        #region IValueConverter Members
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter must be set: a binding without a ConverterParameter throws
            // NullReferenceException here, and a null value does the same in any branch.
            if (parameter.ToString() == "2")
            {
                Color colorbackground = Colors.Transparent;
                if (value.ToString() == "0")
                {
                    colorbackground = Color.FromRgb(0xf7, 0x85, 0x01); ;
                }
                else if (value.ToString() == "1")
                {
                    colorbackground = Color.FromRgb(0x4f, 0xaf, 0x89);
                }
                else if (value.ToString() == "2")
                {
                    colorbackground = Color.FromRgb(0xf5, 0x58, 0x63);
                }
                else
                {
                    colorbackground = Colors.Transparent;
                }
                return colorbackground;
            }
            else if (parameter.ToString() == "0")
            {
                // A new brush is made on each call, so bound elements never share one brush
                // instance.
                SolidColorBrush colorbackground = new SolidColorBrush();
                if (value.ToString() == "0")
                {
                    colorbackground.Color = Color.FromRgb(0xf7, 0x85, 0x01);
                }
                else if (value.ToString() == "1")
                {
                    colorbackground.Color = Color.FromRgb(0x4f, 0xaf, 0x89);
                }
                else if (value.ToString() == "2")
                {
                    colorbackground.Color = Color.FromRgb(0xf5, 0x58, 0x63);
                }
                else
                {
                    colorbackground.Color = Colors.Transparent;
                }
                return colorbackground;
            }
            else
            {
                // In the label branch an unknown state gets the same text as state 0.
                if (value.ToString() == "0")
                {
                    return "未审核";
                }
                else if (value.ToString() == "1")
                {
                    return "已审核";
                }
                else if (value.ToString() == "2")
                {
                    return "未通过";
                }
                else
                {
                    return "未审核";
                }
            }
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
        #endregion
    }
}
