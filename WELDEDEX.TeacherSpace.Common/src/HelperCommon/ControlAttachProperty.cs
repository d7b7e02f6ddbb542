/*
 * Declares a WPF attached string property, Watermark, that any DependencyObject can carry, read
 * and written through the static GetWatermark and SetWatermark accessors; it holds an empty string
 * until set.
 */
using System.Windows;

namespace WELDEDEX.TeacherSpace.Common.HelperCommon
{
    public static class ControlAttachProperty
    {
        /// <summary>
        /// 控件默认提示内容
        /// </summary>
        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.RegisterAttached("Watermark", typeof(string), typeof(ControlAttachProperty),
                new FrameworkPropertyMetadata(""));

        /// <summary>
        /// 获取控件默认提示内容
        /// </summary>
        /// <param name="d">扩展的对象</param>
        /// <returns>默认提示内容</returns>
        public static string GetWatermark(DependencyObject d)
        {
            // The cast holds because registration types the property as string, so SetValue
            // refuses other types.
            return (string)d.GetValue(WatermarkProperty);
        }

        /// <summary>
        /// 设置控件的默认提示语
        /// </summary>
        /// <param name="obj">扩展的对象</param>
        /// <param name="value">值</param>
        public static void SetWatermark(DependencyObject obj, string value)
        {
            obj.SetValue(WatermarkProperty, value);
        }
    }
}
