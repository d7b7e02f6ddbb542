using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SELMELIO.HttpProxy.Files;

namespace SELMELIO.Player
{
    /// <summary>
    /// Picture window of a resource: shows one picture of a list at a time; the arrow keys or the
    /// side buttons page through several, Esc or the close button closes it.
    /// </summary>
    public class PicturePreview : Window
    {
        private readonly List<BitmapImage> mImages = new List<BitmapImage>();
        private readonly Image mImage = new Image { Stretch = Stretch.Uniform };
        private readonly Button mBtnPrev = new Button { Content = "<", Width = 40, HorizontalAlignment = HorizontalAlignment.Left };
        private readonly Button mBtnNext = new Button { Content = ">", Width = 40, HorizontalAlignment = HorizontalAlignment.Right };
        private int mIndex;

        public PicturePreview()
        {
            Width = 800;
            Height = 600;
            ShowInTaskbar = false;
            var btnClose = new Button { Content = "×", Width = 40, Height = 30, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Top };
            btnClose.Click += (s, e) => Close();
            mBtnPrev.Click += (s, e) => ShowImage(mIndex - 1);
            mBtnNext.Click += (s, e) => ShowImage(mIndex + 1);
            var grid = new Grid { Background = Brushes.Black };
            grid.Children.Add(mImage);
            grid.Children.Add(mBtnPrev);
            grid.Children.Add(mBtnNext);
            grid.Children.Add(btnClose);
            Content = grid;
            KeyDown += PicturePreview_KeyDown;
            Loaded += PicturePreview_Loaded;
            Closing += (s, e) => NotifyClosingCallBack?.Invoke(ResId);
        }

        /// <summary>The resource shown; handed to NotifyClosingCallBack.</summary>
        public string ResId { get; set; }

        /// <summary>Called with ResId when the window closes.</summary>
        public Action<string> NotifyClosingCallBack { get; set; }

        /// <summary>Screen point (device pixels) where the window opens; none: the startup location applies.</summary>
        public System.Drawing.Point? StartPoint { get; set; }

        /// <summary>
        /// Loads the pictures (encrypted files are decrypted in memory). showTitle: a window frame with its
        /// title bar, else a bare picture; fitScreen: the window fills the working area, else it takes the
        /// first picture's size (at most the working area). False when no picture could be read.
        /// </summary>
        public bool InitData(List<string> lstFilePath, bool encryptorFlg, bool showTitle, bool fitScreen)
        {
            foreach (string path in lstFilePath ?? new List<string>())
            {
                if (!File.Exists(path))
                {
                    continue;
                }
                try
                {
                    using (Stream stream = encryptorFlg ? (Stream)new FileDecryptedStream(File.OpenRead(path)) : File.OpenRead(path))
                    {
                        var bmp = new BitmapImage();
                        bmp.BeginInit();
                        bmp.CacheOption = BitmapCacheOption.OnLoad;
                        bmp.StreamSource = stream;
                        bmp.EndInit();
                        bmp.Freeze();
                        mImages.Add(bmp);
                    }
                }
                catch (Exception)
                {
                    // not a picture: skipped
                }
            }
            if (mImages.Count == 0)
            {
                return false;
            }
            WindowStyle = showTitle ? WindowStyle.SingleBorderWindow : WindowStyle.None;
            Rect area = SystemParameters.WorkArea;
            if (fitScreen)
            {
                Width = area.Width;
                Height = area.Height;
            }
            else
            {
                Width = Math.Min(mImages[0].Width, area.Width);
                Height = Math.Min(mImages[0].Height, area.Height);
            }
            ShowImage(0);
            return true;
        }

        private void ShowImage(int index)
        {
            if (index < 0 || index >= mImages.Count)
            {
                return;
            }
            mIndex = index;
            mImage.Source = mImages[index];
            mBtnPrev.Visibility = index > 0 ? Visibility.Visible : Visibility.Collapsed;
            mBtnNext.Visibility = index < mImages.Count - 1 ? Visibility.Visible : Visibility.Collapsed;
        }

        private void PicturePreview_Loaded(object sender, RoutedEventArgs e)
        {
            if (StartPoint == null)
            {
                return;
            }
            PresentationSource source = PresentationSource.FromVisual(this);
            Point pt = new Point(StartPoint.Value.X, StartPoint.Value.Y);
            if (source != null && source.CompositionTarget != null)
            {
                pt = source.CompositionTarget.TransformFromDevice.Transform(pt);
            }
            Rect area = SystemParameters.WorkArea;
            Left = Math.Max(area.Left, Math.Min(pt.X, area.Right - ActualWidth));
            Top = Math.Max(area.Top, Math.Min(pt.Y, area.Bottom - ActualHeight));
        }

        private void PicturePreview_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
            else if (e.Key == Key.Left || e.Key == Key.PageUp)
            {
                ShowImage(mIndex - 1);
            }
            else if (e.Key == Key.Right || e.Key == Key.PageDown)
            {
                ShowImage(mIndex + 1);
            }
        }
    }
}
