using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace lanvoto.reader.View.UserControls
{
    /// <summary>
    /// 翻页书(PDFPagingControl)的一页：显示ImagePath处的图片
    /// </summary>
    public class BookPageControl : UserControl
    {
        private readonly Image mImage = new Image { Stretch = Stretch.Fill };
        private string mImagePath;

        public BookPageControl()
        {
            Content = mImage;
        }

        public string ImagePath
        {
            get { return mImagePath; }
            set
            {
                mImagePath = value;
                if (string.IsNullOrEmpty(value) || !File.Exists(value))
                {
                    mImage.Source = null;
                    return;
                }
                // 立即加载且不保持打开：每次翻页都会重写翻页图片
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                bitmap.UriSource = new Uri(Path.GetFullPath(value));
                bitmap.EndInit();
                bitmap.Freeze();
                mImage.Source = bitmap;
            }
        }
    }
}
