/*
 * A WPF control for picking a colour from 16 swatches, a font size from a fixed list and a line
 * width from three radio buttons. Hosts read the current choices through the public properties.
 * Each user action is re-raised as OnColorChange, OnFontSizeChange or OnPointChange, with the
 * original sender and event args. Reset and ChangeToFontStyle switch between line-width mode and
 * font mode by toggling which panel is shown.
 */
using SELMELIO.CaptureLib.CustomControl;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SELMELIO.SpotLightLib.UserControls
{
    /// <summary>
    /// ColorSelectorControl.xaml 的交互逻辑
    /// </summary>
    public partial class ColorSelectorControl : UserControl
    {
        /// <summary>
        /// Sizes offered in the combo box; the "12" default set by Reset and ChangeToFontStyle is
        /// one of them.
        /// </summary>
        List<string> mlstFontSize = new List<string> { "8", "9", "10", "11", "12", "14", "16", "18", "20" };

        public event EventHandler OnColorChange;
        public event EventHandler OnFontSizeChange;
        public event EventHandler OnPointChange;

        public Brush SelectedColor { get { return colorSelected.Background; } }
        public int FontSize
        {
            get
            {
                // Parses the combo box text on each read, so text that is not an integer string
                // makes int.Parse throw.
                return int.Parse(comboBoxFontSize.Text);
            }
        }
        public float LineWidth
        {
            get
            {
                return this.GetPointWidth();
            }
        }

        public ColorSelectorControl()
        {
            InitializeComponent();
            // Init must follow InitializeComponent, because the named elements it uses exist only
            // after the XAML is loaded.
            Init();
        }
        private void Init()
        {
            comboBoxFontSize.ItemsSource = mlstFontSize;
            // Reset runs before InitEvent attaches the handlers, so setting the defaults at
            // construction raises none of the public events.
            Reset();
            InitEvent();
        }

        private void InitEvent()
        {
            color1.MouseLeftButtonDown += Color_MouseLeftButtonDown;
            color2.MouseLeftButtonDown += Color_MouseLeftButtonDown;
            color3.MouseLeftButtonDown += Color_MouseLeftButtonDown;
            color4.MouseLeftButtonDown += Color_MouseLeftButtonDown;
            color5.MouseLeftButtonDown += Color_MouseLeftButtonDown;
            color6.MouseLeftButtonDown += Color_MouseLeftButtonDown;
            color7.MouseLeftButtonDown += Color_MouseLeftButtonDown;
            color8.MouseLeftButtonDown += Color_MouseLeftButtonDown;
            color9.MouseLeftButtonDown += Color_MouseLeftButtonDown;
            color10.MouseLeftButtonDown += Color_MouseLeftButtonDown;
            color11.MouseLeftButtonDown += Color_MouseLeftButtonDown;
            color12.MouseLeftButtonDown += Color_MouseLeftButtonDown;
            color13.MouseLeftButtonDown += Color_MouseLeftButtonDown;
            color14.MouseLeftButtonDown += Color_MouseLeftButtonDown;
            color15.MouseLeftButtonDown += Color_MouseLeftButtonDown;
            color16.MouseLeftButtonDown += Color_MouseLeftButtonDown;

            comboBoxFontSize.SelectionChanged += ComboBoxFontSize_SelectionChanged;

            radioPoint1.Click += RadioPoint_Click;
            radioPoint2.Click += RadioPoint_Click;
            radioPoint3.Click += RadioPoint_Click;
        }

        private void RadioPoint_Click(object sender, RoutedEventArgs e)
        {
            this.OnPointChange?.Invoke(sender, e);
        }

        private void ComboBoxFontSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.OnFontSizeChange?.Invoke(sender, e);
        }

        private void Color_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // All 16 swatches share this handler; a sender that is not a Border is ignored and
            // raises no event.
            var senderColor = sender as System.Windows.Controls.Border;
            if (senderColor == null)
            {
                return;
            }

            // The preview takes the clicked swatch's brush, so SelectedColor returns that swatch's
            // Background.
            this.colorSelected.Background = senderColor.Background;
            this.OnColorChange?.Invoke(sender, e);
        }
        /// <summary>
        /// Restores line-width mode: red preview, size "12", point panel shown and width 1 checked.
        /// </summary>
        public void Reset()
        {
            this.colorSelected.Background = new SolidColorBrush(Color.FromRgb(0xff, 0x00, 0x00));
            this.comboBoxFontSize.Text = "12";
            this.panelPoint.Visibility = Visibility.Visible;
            this.panelFont.Visibility = Visibility.Collapsed;

            this.radioPoint1.IsChecked = true;
            this.radioPoint2.IsChecked = false;
            this.radioPoint3.IsChecked = false;
        }
        /// <summary>
        /// Switches to font mode with the same red and "12" defaults, but leaves the radio button
        /// states unchanged.
        /// </summary>
        public void ChangeToFontStyle()
        {
            this.colorSelected.Background = new SolidColorBrush(Color.FromRgb(0xff, 0x00, 0x00));
            this.comboBoxFontSize.Text = "12";
            this.panelPoint.Visibility = Visibility.Collapsed;
            this.panelFont.Visibility = Visibility.Visible;
        }
        private float GetPointWidth()
        {
            // Returns the width of the first checked button, in order: button 1 gives 1.0, button
            // 2 gives 2.0 and button 3 gives 3.0.
            if (this.radioPoint1.IsChecked.Value)
            {
                return 1.0f;
            }
            else if (this.radioPoint2.IsChecked.Value)
            {
                return 2.0f;
            }
            else if (this.radioPoint3.IsChecked.Value)
            {
                return 3.0f;
            }
            // When no button is checked, button 1 is checked and 1.0 is returned. Setting
            // IsChecked in code does not raise Click, so OnPointChange does not fire here.
            this.radioPoint1.IsChecked = true;
            return 1.0f;
        }
    }
}
