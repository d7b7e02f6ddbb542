using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace lanvoto.reader.View.UserControls
{
    /// <summary>
    /// One page of the page-flip book (PDFPagingControl): shows the picture at ImagePath.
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
                // Loaded at once and not kept open: the flip pictures are written again for each turn.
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
