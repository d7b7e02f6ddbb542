/*
 * A WPF toolbar code-behind that turns its button clicks into public events for a host to handle,
 * and manages a popup holding two display switches. The switch button's Tag records whether the
 * popup is open ("1") or closed ("0"), and the popup's Closed handler resets it to "0". The
 * hot-zone switch recolors its button after raising its event by reading the shared CommonParamter
 * singleton, so the color reflects whatever its handlers set. EnableToolBar and DisableToolBar
 * affect only the new-resource button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SELMELIO.SelvaRa.Paramter;

namespace lanvoto.reader.View.UserControls
{
    /// <summary>
    /// TextbookToolBar.xaml 的交互逻辑
    /// </summary>
    public partial class TextbookToolBar
    {
        public event EventHandler OnShowChapterList;

        public event EventHandler OnZoomIn;

        public event EventHandler OnZoomOut;

        public event EventHandler OnCreateRes;

        public event EventHandler OnChangePageLayout;

        public event EventHandler OnShowSyncList;

        public event EventHandler OnSync;

        public event EventHandler OnShowOrHideAnnots;

        public event EventHandler OnShowOrHideHotZone;

        public TextbookToolBar()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Toggles the popup by the Tag string: a null Tag or "0" opens the popup and stores "1",
        /// and any other value closes it and stores "0".
        /// </summary>
        private void ImgBtnSwitch_OnClick(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn == null)
            {
                return;
            }

            String tag = btn.Tag?.ToString();

            if (null == btn.Tag || tag == "0")
            {
                btn.Tag = "1";
                this.switchPopup.IsOpen = true;
            }
            else
            {
                btn.Tag = "0";
                this.switchPopup.IsOpen = false;
            }
        }

        private void ImgBtnSync_OnClick(object sender, RoutedEventArgs e)
        {
            OnSync?.Invoke(sender, e);
        }

        private void ImgBtnNewResource_OnClick(object sender, RoutedEventArgs e)
        {
            OnCreateRes?.Invoke(sender, e);
        }

        private void ImgBtnZoomin_OnClick(object sender, RoutedEventArgs e)
        {
            OnZoomIn?.Invoke(sender, e);
        }

        private void ImgBtnZoomout_OnClick(object sender, RoutedEventArgs e)
        {
            OnZoomOut?.Invoke(sender, e);
        }

        private void ImgBtnDoublePage_OnClick(object sender, RoutedEventArgs e)
        {
            OnChangePageLayout?.Invoke(sender, e);
        }

        private void ImgBtnShowSyncWin_OnClick(object sender, RoutedEventArgs e)
        {
            OnShowSyncList?.Invoke(sender, e);
        }

        private void ImgBtnBookMenu_OnClick(object sender, RoutedEventArgs e)
        {
            this.OnShowChapterList?.Invoke(sender, e);
        }

        private void ImgBtnHotSwitch_OnClick(object sender, RoutedEventArgs e)
        {
            this.OnShowOrHideHotZone?.Invoke(sender, e);
            // Setting IsOpen to false raises the popup's Closed event, so SwitchPopup_OnClosed
            // resets the switch button's Tag as well.
            this.switchPopup.IsOpen = false;

            // HotZoneSwitch is read only after the event has been raised, so a handler that flips
            // it is shown at once: on gives a green tint (103, 239, 201), off gives white.
            if (CommonParamter.Instance.HotZoneSwitch)
            {
                var color = Color.FromArgb(255, 103, 239, 201);
                this.imgBtnHotSwitch.Foreground=new SolidColorBrush(color);
            }
            else
            {
                var color = Color.FromArgb(255, 255, 255, 255);
                this.imgBtnHotSwitch.Foreground = new SolidColorBrush(color);
            }
        }

        private void ImgBtnResSwitch_OnClick(object sender, RoutedEventArgs e)
        {
            this.OnShowOrHideAnnots?.Invoke(sender, e);
            this.switchPopup.IsOpen = false;
        }

        /// <summary>
        /// Keeps the Tag in step with the popup, so a close that does not go through
        /// ImgBtnSwitch_OnClick still leaves the next click opening it again.
        /// </summary>
        private void SwitchPopup_OnClosed(object sender, EventArgs e)
        {
            this.imgBtnSwitch.Tag = "0";
        }

        /// <summary>
        /// Only the new-resource button changes; every other button keeps its current enabled
        /// state.
        /// </summary>
        public void EnableToolBar()
        {
            this.imgBtnNewResource.IsEnabled = true;
        }


        public void DisableToolBar()
        {
            this.imgBtnNewResource.IsEnabled = false;
        }
    }
}
