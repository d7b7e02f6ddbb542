/*
 * Holds the image shown in a preview together with the size to draw it at, capped to the primary
 * screen. Setting PictureSource raises a change notification. For a non-null image it then sets
 * ImageWidth and ImageHeight from the pixel size, clamping each to the matching screen dimension.
 * The class also exposes two pack-URI image paths for the normal and hover states of a full-screen
 * button.
 */
using System.Windows.Media.Imaging;
using System.Windows;
using SELMELIO.Models;

namespace lanvoto.reader.ViewModel
{
    public class ImagePreviewViewModel:BaseModel
    {
        private BitmapImage mPictureSource;
        private double mImageWidth;
        private double mImageHeight;
        /// <summary>
        /// The screen size is read once, when the object is constructed, and is reused for every
        /// image assigned afterwards.
        /// </summary>
        private double mScreenWidth = SystemParameters.PrimaryScreenWidth;
        private double mScreenHeight = SystemParameters.PrimaryScreenHeight;

        private string mFullScreenNormalImage = "/lanvoto.reader;component/Resources/Images/normal_screen.png";
        private string mFullScreenHoverImage = "/lanvoto.reader;component/Resources/Images/normal_screen_hover.png";

        public BitmapImage PictureSource
        {
            get { return mPictureSource; }
            set
            {
                mPictureSource = value;
                this.OnPropertyChanged(() => PictureSource);

                // Each axis is clamped on its own. Example: a 3000×1000 image on a 1920×1080
                // screen gives 1920×1000. Assigning null leaves the previous width and height in
                // place.
                if (value != null)
                {
                    ImageWidth = value.PixelWidth > mScreenWidth ? mScreenWidth : value.PixelWidth;
                    ImageHeight = value.PixelHeight > mScreenHeight ? mScreenHeight : value.PixelHeight;
                }
            }
        }

        public double ImageWidth
        {
            get { return mImageWidth; }
            set { mImageWidth = value;OnPropertyChanged(() => ImageWidth); }
        }

        public double ImageHeight
        {
            get { return mImageHeight; }
            set { mImageHeight = value;OnPropertyChanged(() => ImageHeight); }
        }

        public string FullScreenNormalImage
        {
            get { return mFullScreenNormalImage; }
            set { mFullScreenNormalImage = value; OnPropertyChanged(() => FullScreenNormalImage); }
        }

        public string FullScreenHoverImage
        {
            get { return mFullScreenHoverImage; }
            set { mFullScreenHoverImage = value; OnPropertyChanged(() => FullScreenHoverImage); }
        }
    }
}
