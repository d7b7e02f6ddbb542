/*
 * Overlay window whose visibility follows its owner window: it hides while the owner is minimized
 * and shows again otherwise.
 */
using SELMELIO.Models;
using SELMELIO.Windows;
using System;
using System.Windows;
using System.Windows.Controls;
using SELMELIO.HttpProxy;

namespace lanvoto.reader.View
{
    /// <summary>
    /// VideoPlayerOverlay.xaml 的交互逻辑
    /// </summary>
    public partial class VideoPlayerOverlay : WindowOverlay
    {
        public VideoPlayerOverlay()         
        {
            InitializeComponent();
        }

        protected override void MainWindow_StateChanged(object sender, EventArgs e)
        {
            base.MainWindow_StateChanged(sender, e);
            // With no owner there is no window state to follow, so visibility stays as it is.
            if (this.Owner == null)
                return;
            // Normal and maximized states both make the overlay visible again.
            if (this.Owner.WindowState == WindowState.Minimized)
                this.Visibility = Visibility.Hidden;
            else
                this.Visibility = Visibility.Visible;
        }
    }
}
