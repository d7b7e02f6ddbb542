using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace SELMELIO.Controls
{
    /// <summary>播放 GDI+ 位图形式的 GIF 动画的图片控件</summary>
    public class GifImage : System.Windows.Controls.Image
    {
        private Bitmap mBitmap;

        /// <summary>设置位图即开始播放动画</summary>
        public Bitmap AnimatedBitmap
        {
            get { return mBitmap; }
            set
            {
                StopAnimate();
                mBitmap = value;
                if (mBitmap != null)
                {
                    ImageAnimator.Animate(mBitmap, OnFrameChanged);
                    ShowFrame();
                }
            }
        }

        public void StopAnimate()
        {
            if (mBitmap != null)
            {
                ImageAnimator.StopAnimate(mBitmap, OnFrameChanged);
            }
        }

        private void OnFrameChanged(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(ShowFrame));
        }

        private void ShowFrame()
        {
            Bitmap bitmap = mBitmap;
            if (bitmap == null)
            {
                return;
            }
            ImageAnimator.UpdateFrames(bitmap);
            var frame = new BitmapImage();
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                frame.BeginInit();
                frame.CacheOption = BitmapCacheOption.OnLoad;
                frame.StreamSource = stream;
                frame.EndInit();
            }
            Source = frame;
        }
    }
}
