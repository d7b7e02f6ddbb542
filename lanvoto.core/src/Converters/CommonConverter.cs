/*
 * Turns raw status codes, booleans, position strings and scores into the text, colour strings and
 * visibility values that WPF bindings display. Each class is a stateless one-way converter:
 * Convert casts its input to the exact type it expects and picks a result by switch or comparison,
 * and ConvertBack returns null. The approval converters switch on the RestorationParaKeyWordConst
 * status values, which the case labels require to be compile-time constants. The multi-value
 * variants read a bool in the second slot that splits the submitted and passed statuses into two
 * outcomes each.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;
using System.Windows.Media;

namespace lanvoto.core.Converters
{
    /// <summary>
    /// 审批数据状态转换器
    /// </summary>
    public class ResApprovalStatusConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value must be a boxed int; any other type, or null, throws here before the
            // switch runs.
            int showStatus = (int)value;
            switch (showStatus)
            {
                // The none and rejected statuses share one label here, whereas the multi-value
                // converter below gives none the same label as saved.
                case RestorationParaKeyWordConst.EBOOK_PREVIEW_STATUS_NONE://0
                case RestorationParaKeyWordConst.EBOOK_PREVIEW_STATUS_REJECT://4
                    return "未复原";
                case RestorationParaKeyWordConst.EBOOK_PREVIEW_STATUS_SAVE://3
                    return "未提交";
                case RestorationParaKeyWordConst.EBOOK_PREVIEW_STATUS_SUBMITED://1
                    return "已提交未审核";
                case RestorationParaKeyWordConst.EBOOK_PREVIEW_STATUS_PASSED://2
                    return "已审核通过";
            }

            // A status outside these constants comes back as the original boxed int, so the
            // binding shows the number itself.
            return value;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
	        return null;
        }
    }

    /// <summary>
    /// 审批数据状态转换器
    /// </summary>
    public class ResApprovalStatusMultiConverter : IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values[0] must be a boxed int status; values[1] must be a bool, but it is read only
            // for the submitted and passed statuses.
            int showStatus = (int)values[0];
            switch (showStatus)
            {
                case RestorationParaKeyWordConst.EBOOK_PREVIEW_STATUS_NONE://0
                    return "未提交";
                case RestorationParaKeyWordConst.EBOOK_PREVIEW_STATUS_SUBMITED://1
                    if ((bool)values[1]) {
                        return "已审核合格";
                    } else {
                        return "审核不合格";
                    }
                case RestorationParaKeyWordConst.EBOOK_PREVIEW_STATUS_PASSED://2
                    if ((bool)values[1])
                    {
                        return "已通过备案";
                    }
                    else
                    {
                        return "未通过备案";
                    }
                case RestorationParaKeyWordConst.EBOOK_PREVIEW_STATUS_SAVE://3
                    return "未提交";
                case RestorationParaKeyWordConst.EBOOK_PREVIEW_STATUS_REJECT://4
                    return "未复原";
            }

            // Unknown statuses fall through to the raw status object unchanged.
            return values[0];
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            
	        return null;
        }
    }

    /// <summary>
    /// 审批数据状态颜色转换器
    /// </summary>
    public class ResApprovalStatusColorMultiConverter : IMultiValueConverter
    {
        private static ResApprovalStatusColorMultiConverter shared = null;

        /// <summary>
        /// Returns colour strings in two forms: fixed "#RRGGBB" literals and Color.ToString output,
        /// which includes an alpha byte, so FromRgb(64, 239, 56) gives "#FF40EF38".
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            int showStatus = (int)values[0];
            switch (showStatus)
            {
                case RestorationParaKeyWordConst.EBOOK_PREVIEW_STATUS_NONE://0
                    return "#646464";
                case RestorationParaKeyWordConst.EBOOK_PREVIEW_STATUS_SAVE://3
                    return "#646464";
                case RestorationParaKeyWordConst.EBOOK_PREVIEW_STATUS_REJECT://4
                    return "#72D2FF";
                case RestorationParaKeyWordConst.EBOOK_PREVIEW_STATUS_SUBMITED://1
                    if ((bool)values[1]) {
                        return Color.FromRgb(64, 239, 56).ToString();
                    } else {
                        return Color.FromRgb(240, 79, 57).ToString();
                    }
                case RestorationParaKeyWordConst.EBOOK_PREVIEW_STATUS_PASSED://2
                    if ((bool)values[1])
                    {
                        return Color.FromRgb(64, 239, 56).ToString();
                    }
                    else
                    {
                        return Color.FromRgb(240, 79, 57).ToString();
                    }
            }

            // Unrecognised statuses get the same grey as the none and saved statuses rather than
            // the raw value.
            return "#646464";
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            
	        return null;
        }
    }

    public class ResBoolToVisible : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((bool)value)
            {
                return Visibility.Visible;
            }
            else
            {
                // Collapsed rather than Hidden, so a false value also frees the element's layout
                // space; a non-bool value throws on the cast.
                return Visibility.Collapsed;
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
	        return null;
        }
    }

    /// <summary>
    /// 职务转换器
    /// </summary>
    public class ResPosTypeConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value goes to default and comes back as null; any non-string value throws on
            // the cast.
            switch ((string)value) {
                // Mapping this one string to null leaves the bound text blank; every other string
                // passes through.
                case "不具备高级职务":
                    return null;
                default:
                    return value;
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
	        return null;
        }
    }

    public class ResScoreStarConverter : IValueConverter
    {
        private static ResScoreStarConverter shared = null;
     

        /// <summary>
        /// Decides whether the star at position parameter is lit: the two coloured branches
        /// together light it whenever the score exceeds parameter minus one. With parameter 3,
        /// scores 3.2 and 2.5 give "#ffac33", while 2.0 gives "#ccc".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A string parameter such as "3" parses to 3; a null parameter becomes 0.
            int parm = System.Convert.ToInt32(parameter);
            // The value must be a boxed decimal; a boxed double or int fails this unbox.
            decimal thisScore = (decimal)value;
            if (thisScore >= parm)
            {
                return "#ffac33";
            }
            else if (thisScore < parm && thisScore > (parm - 1))
            {
                return "#ffac33";
            }
            else
            {
                return "#ccc";
            }

        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
	        return null;
        }

    }
}
