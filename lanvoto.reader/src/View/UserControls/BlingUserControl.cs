using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace lanvoto.reader.View.UserControls
{
    /// <summary>
    /// 页面上仍待审核资源上方的闪烁边框(TextbookOverlay)
    /// </summary>
    public class BlingUserControl : UserControl
    {
        public BlingUserControl()
        {
            Content = new Border
            {
                BorderBrush = Brushes.Red,
                BorderThickness = new Thickness(2),
                Background = new SolidColorBrush(Color.FromArgb(0x30, 0xFF, 0, 0))
            };
            Loaded += (s, e) => BeginAnimation(OpacityProperty, new DoubleAnimation(1, 0.2, TimeSpan.FromMilliseconds(500))
            {
                AutoReverse = true,
                RepeatBehavior = RepeatBehavior.Forever
            });
        }
    }
}
