/*
 * A CheckBox with three string properties naming its normal, hover and pressed images. Each
 * defaults to an empty string and marks arrange as affected when it changes, and all three share
 * one change callback.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace WELDEDEX.TeacherBoard.CommonUI
{
    public class ImageToolCheckBox : CheckBox
    {
        /// <summary>
        /// The registered names must match the wrapper properties below so that XAML attributes and
        /// bindings reach these values, and each instance keeps its own value.
        /// </summary>
        public static readonly DependencyProperty NormalImageProperty = DependencyProperty.Register("NormalImage", typeof(string), typeof(ImageToolCheckBox), new FrameworkPropertyMetadata("",FrameworkPropertyMetadataOptions.AffectsArrange,new PropertyChangedCallback(ImageSourceChanged)));
        public static readonly DependencyProperty HoverImageProperty = DependencyProperty.Register("HoverImage", typeof(string), typeof(ImageToolCheckBox), new FrameworkPropertyMetadata("",FrameworkPropertyMetadataOptions.AffectsArrange,new PropertyChangedCallback(ImageSourceChanged)));
        public static readonly DependencyProperty PressedImageProperty = DependencyProperty.Register("PressedImage", typeof(string), typeof(ImageToolCheckBox), new FrameworkPropertyMetadata("",FrameworkPropertyMetadataOptions.AffectsArrange,new PropertyChangedCallback(ImageSourceChanged)));

        /// <summary>
        /// The wrappers only forward to GetValue and SetValue, because bindings, styles and XAML
        /// set the dependency property directly and skip the wrappers.
        /// </summary>
        public string NormalImage
        {
            get => (string)GetValue(NormalImageProperty);
            set => SetValue(NormalImageProperty, value);
        }

        public string HoverImage
        {
            get => (string)GetValue(HoverImageProperty);
            set => SetValue(HoverImageProperty, value);
        }

        public string PressedImage
        {
            get => (string)GetValue(PressedImageProperty);
            set => SetValue(PressedImageProperty, value);
        }

        /// <summary>
        /// Serves all three properties alike: it reads only e.NewValue, so neither the sender nor
        /// which property changed affects what it does.
        /// </summary>
        private static void ImageSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Null, empty and whitespace-only values skip the lookup, and the ?. covers a value
            // cleared to null.
            if (string.IsNullOrWhiteSpace(e.NewValue?.ToString()) == false)
            {
                var stream = System.Windows.Application.GetResourceStream(new Uri(@"pack://application:,,," + e.NewValue.ToString()));
            }
        }
    }
}
