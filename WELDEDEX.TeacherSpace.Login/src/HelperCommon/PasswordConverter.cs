/*
 * Multi-binding converter that gathers the bound PasswordBox controls into a dictionary keyed by
 * each control's Name, so one command parameter can carry several password fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace WELDEDEX.TeacherSpace.Login.HelperCommon
{
    public class PasswordConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            Dictionary<string, PasswordBox> dict = new Dictionary<string, PasswordBox>();
            // Every value must be a PasswordBox or the cast throws, and two controls with the same
            // Name make Add throw.
            foreach (PasswordBox item in values)
            {
                dict.Add(item.Name, item);
            }
            return dict;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
