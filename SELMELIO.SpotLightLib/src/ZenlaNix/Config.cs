/*
 * Holds shared look settings: a blue one-pixel selection border and two black overlay brushes that
 * differ only in alpha, where 130 dims less than 230.
 */
using System.Windows;
using System.Windows.Media;

namespace ZenlaNix
{
    static class Config
    {
        public static Brush SelectionBorderBrush = new SolidColorBrush(Color.FromArgb(255, 49, 106, 196));
        public static Thickness SelectionBorderThickness = new Thickness(1);

        public static Brush MaskWindowBackgroundLightOn = new SolidColorBrush(Color.FromArgb(130, 0, 0, 0));
        public static Brush MaskWindowBackgroundLightOff = new SolidColorBrush(Color.FromArgb(230, 0, 0, 0));
    }
}
