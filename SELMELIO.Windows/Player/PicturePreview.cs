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
    /// 资源图片窗口：一次显示列表中的一张图片；方向键或两侧按钮翻看多张，
    /// Esc 或关闭按钮关闭窗口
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

        /// <summary>所显示的资源，传给 NotifyClosingCallBack</summary>
        public string ResId { get; set; }

        /// <summary>窗口关闭时以 ResId 调用</summary>
        public Action<string> NotifyClosingCallBack { get; set; }

        /// <summary>窗口打开的屏幕位置（设备像素）；为空时按启动位置</summary>
        public System.Drawing.Point? StartPoint { get; set; }

        /// <summary>
        /// 加载图片（加密文件在内存中解密）。showTitle：带标题栏的窗口边框，否则只有图片；
        /// fitScreen：窗口充满工作区，否则取第一张图片的大小（不超过工作区）。没有读到图片时返回 false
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
                    // 不是图片：跳过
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
