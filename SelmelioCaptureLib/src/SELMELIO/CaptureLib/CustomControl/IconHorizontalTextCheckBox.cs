/*
 * A CheckBox that only adds styling values: brushes for the checked and hover states, an icon
 * string with its font size, and a corner radius. Each is a dependency property, so styles,
 * templates and bindings can set it. The class itself never reads any of these values. The static
 * constructor points the control at a default style keyed by its own type, where these values are
 * meant to be used.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace SELMELIO.CaptureLib.CustomControl
{
    /// <summary>
    /// 图标与文本水平排列的复选框
    /// </summary>
    public class IconHorizontalTextCheckBox : CheckBox
    {
        /// <summary>
        /// The brush defaults are null, so no brush exists for a state until a style or caller
        /// supplies one. AffectsRender makes any change invalidate rendering, so the control
        /// redraws.
        /// </summary>
        public static readonly DependencyProperty CheckedForegroundColorProperty =
        DependencyProperty.Register("CheckedForegroundColor", typeof(SolidColorBrush), typeof(IconHorizontalTextCheckBox),
        new FrameworkPropertyMetadata((SolidColorBrush)null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty CheckedBackgroundColorProperty =
        DependencyProperty.Register("CheckedBackgroundColor", typeof(SolidColorBrush), typeof(IconHorizontalTextCheckBox),
        new FrameworkPropertyMetadata((SolidColorBrush)null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty CheckedBorderBrushColorProperty =
       DependencyProperty.Register("CheckedBorderBrushColor", typeof(SolidColorBrush), typeof(IconHorizontalTextCheckBox),
       new FrameworkPropertyMetadata((SolidColorBrush)null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty HoverBorderBrushColorProperty = DependencyProperty.Register("HoverBorderBrushColor", typeof(SolidColorBrush), typeof(IconHorizontalTextCheckBox), new FrameworkPropertyMetadata((SolidColorBrush)null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty HoverBackgroundColorProperty = DependencyProperty.Register("HoverBackgroundColor", typeof(SolidColorBrush), typeof(IconHorizontalTextCheckBox), new FrameworkPropertyMetadata((SolidColorBrush)null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// XAML and bindings refer to this by its registered name, IconText, not by the field name.
        /// </summary>
        public static readonly DependencyProperty IconTextProerty = DependencyProperty.Register("IconText", typeof(string), typeof(IconHorizontalTextCheckBox), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender));


        /// <summary>
        /// The default is written as 22.00 rather than 22 because WPF rejects a default whose type
        /// differs from the registered type, double.
        /// </summary>
        public static readonly DependencyProperty IconTextFontSizeProerty = DependencyProperty.Register("IconTextFontSize", typeof(double), typeof(IconHorizontalTextCheckBox), new FrameworkPropertyMetadata(22.00, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Registered under the name RadioButtonCornerRadius as it stands, with a default of 2.00,
        /// again written as a double to match the property type.
        /// </summary>
        public static readonly DependencyProperty RadioButtonCornerRadiusProerty =
        DependencyProperty.Register("RadioButtonCornerRadius", typeof(double), typeof(IconHorizontalTextCheckBox),
        new FrameworkPropertyMetadata(2.00, FrameworkPropertyMetadataOptions.AffectsRender));


        /// <summary>
        /// The wrappers only forward to GetValue and SetValue. XAML, styles and bindings set the
        /// dependency property directly and skip the wrapper, so any extra logic added here would
        /// not run for them.
        /// </summary>
        public System.Windows.Media.SolidColorBrush CheckedForegroundColor
        {
            get { return (System.Windows.Media.SolidColorBrush)GetValue(CheckedForegroundColorProperty); }
            set { SetValue(CheckedForegroundColorProperty, value); }
        }

        public System.Windows.Media.SolidColorBrush CheckedBackgroundColor
        {
            get { return (System.Windows.Media.SolidColorBrush)GetValue(CheckedBackgroundColorProperty); }
            set { SetValue(CheckedBackgroundColorProperty, value); }
        }

        public System.Windows.Media.SolidColorBrush CheckedBorderBrushColor
        {
            get { return (System.Windows.Media.SolidColorBrush)GetValue(CheckedBorderBrushColorProperty); }
            set { SetValue(CheckedBorderBrushColorProperty, value); }
        }


        public System.Windows.Media.SolidColorBrush HoverBorderBrushColor
        {
            get { return (System.Windows.Media.SolidColorBrush)GetValue(HoverBorderBrushColorProperty); }
            set { SetValue(HoverBorderBrushColorProperty, value); }
        }

        public System.Windows.Media.SolidColorBrush HoverBackgroundColor
        {
            get { return (System.Windows.Media.SolidColorBrush)GetValue(HoverBackgroundColorProperty); }
            set { SetValue(HoverBackgroundColorProperty, value); }
        }

        public string IconText
        {
            get { return (string)GetValue(IconTextProerty); }
            set { SetValue(IconTextProerty, value); }
        }

        public double IconTextFontSize
        {
            get { return (double)GetValue(IconTextFontSizeProerty); }
            set { SetValue(IconTextFontSizeProerty, value); }
        }

        public double RadioButtonCornerRadius
        {
            get { return (double)this.GetValue(RadioButtonCornerRadiusProerty); }
            set { this.SetValue(RadioButtonCornerRadiusProerty, value); }
        }

        static IconHorizontalTextCheckBox()
        {
            // Without this override the control keeps the base CheckBox style key and so the plain
            // CheckBox look, and the added properties go unused.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IconHorizontalTextCheckBox), new FrameworkPropertyMetadata(typeof(IconHorizontalTextCheckBox)));
        }
    }
}
