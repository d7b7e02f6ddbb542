/*
 * A RadioButton that carries the same styling values as the icon check box: checked and hover
 * brushes, icon text with its font size, and a corner radius. Each is a dependency property that a
 * style or template can read. When one button is checked, the inherited RadioButton behavior
 * unchecks the others in its group. This class adds no logic of its own, and the static
 * constructor switches the default style lookup to this type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace SELMELIO.CaptureLib.CustomControl
{
    /// <summary>
    /// 图标与文本水平排列的单选按钮
    /// </summary>
    public class IconHorizontalTextRadioButton : RadioButton
    {
        /// <summary>
        /// These registrations reuse the check box's property names. WPF allows this because a
        /// registration is keyed by name and owner type together, so the two sets of properties
        /// stay separate.
        /// </summary>
        public static readonly DependencyProperty CheckedForegroundColorProperty =
        DependencyProperty.Register("CheckedForegroundColor", typeof(SolidColorBrush), typeof(IconHorizontalTextRadioButton),
        new FrameworkPropertyMetadata((SolidColorBrush)null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty CheckedBackgroundColorProperty =
        DependencyProperty.Register("CheckedBackgroundColor", typeof(SolidColorBrush), typeof(IconHorizontalTextRadioButton),
        new FrameworkPropertyMetadata((SolidColorBrush)null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty CheckedBorderBrushColorProperty =
       DependencyProperty.Register("CheckedBorderBrushColor", typeof(SolidColorBrush), typeof(IconHorizontalTextRadioButton),
       new FrameworkPropertyMetadata((SolidColorBrush)null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Hover brushes also default to null, and AffectsRender makes a change repaint the button.
        /// </summary>
        public static readonly DependencyProperty HoverBorderBrushColorProperty = DependencyProperty.Register("HoverBorderBrushColor", typeof(SolidColorBrush), typeof(IconHorizontalTextRadioButton), new FrameworkPropertyMetadata((SolidColorBrush)null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty HoverBackgroundColorProperty = DependencyProperty.Register("HoverBackgroundColor", typeof(SolidColorBrush), typeof(IconHorizontalTextRadioButton), new FrameworkPropertyMetadata((SolidColorBrush)null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The field names end in Proerty, but XAML and bindings use the registered names, such as
        /// IconText.
        /// </summary>
        public static readonly DependencyProperty IconTextProerty = DependencyProperty.Register("IconText", typeof(string), typeof(IconHorizontalTextRadioButton), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender));


        /// <summary>
        /// 22.00 here and 2.00 below are doubles because a default value whose type differs from
        /// the registered double type makes registration throw.
        /// </summary>
        public static readonly DependencyProperty IconTextFontSizeProerty = DependencyProperty.Register("IconTextFontSize", typeof(double), typeof(IconHorizontalTextRadioButton), new FrameworkPropertyMetadata(22.00, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty RadioButtonCornerRadiusProerty =
        DependencyProperty.Register("RadioButtonCornerRadius", typeof(double), typeof(IconHorizontalTextRadioButton),
        new FrameworkPropertyMetadata(2.00, FrameworkPropertyMetadataOptions.AffectsRender));


        /// <summary>
        /// Values set from XAML, styles or bindings skip these wrappers, so they must stay plain
        /// GetValue and SetValue calls.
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

        static IconHorizontalTextRadioButton()
        {
            // Makes WPF look up a style keyed by this type instead of the base RadioButton style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IconHorizontalTextRadioButton), new FrameworkPropertyMetadata(typeof(IconHorizontalTextRadioButton)));
        }
    }
}
