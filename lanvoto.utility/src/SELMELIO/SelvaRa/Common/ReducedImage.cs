using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace SELMELIO.SelvaRa.Common
{
    /// <summary>
    /// 对图片进行缩放工具类
    /// </summary>
    public class ReducedImage
    {
        private int mMaxWidth=300;
        private int mMaxHeight=200;

        public ReducedImage()
        {
        }

        /// <summary>
        /// 构造参数为指定宽与高
        /// </summary>
        /// <param name="maxWidth">宽度</param>
        /// <param name="maxHeight">高度</param>
        public ReducedImage(int maxWidth, int maxHeight)
        {
            this.mMaxWidth = maxWidth;
            this.mMaxHeight = maxHeight;
        }

        /// <summary>
        /// 获取一个缩放后的图像
        /// </summary>
        /// <param name="resourceImage">要缩放的图像</param>
        /// <param name="width">缩放后的宽度</param>
        /// <param name="height">缩放后的高度</param>
        /// <returns>返回一个图像</returns>
        public Image GetReducedImage(Image resourceImage, int width, int height)
        {
            Bitmap b = new Bitmap(width, height);
            
            //对象graphics中的DrawImage可以为表示图像的对象做图形处理，比如X轴405度旋转
            Graphics g = Graphics.FromImage(b);
            //清空画布并以透明背景色填充
            g.Clear(Color.Transparent);
            //在指定位置并且按指定大小绘制原图片的指定部分
            g.DrawImage(resourceImage, new Rectangle(0, 0, width, height));
            g.Dispose();
            return b;
        }

        public string GetReducedImageFullName(string imageFullName)
        {
            Image _bitmap = Image.FromFile(imageFullName);
            double ratioW = (double)this.mMaxWidth / (double)_bitmap.Width;
            double ratioH = (double)mMaxHeight / (double)_bitmap.Height;
            double ratio = Math.Min(ratioW, ratioH);

            // New width and height based on aspect ratio
            int newWidth = (int)(_bitmap.Width * ratio);
            int newHeight = (int)(_bitmap.Height * ratio);

            // Convert other formats (including CMYK) to RGB.
            Bitmap newBitmap = new Bitmap(newWidth, newHeight, PixelFormat.Format32bppArgb);

            // Draws the image in the specified size with quality mode set to HighQuality
            using (Graphics graphics = Graphics.FromImage(newBitmap))
            {
                graphics.CompositingQuality = CompositingQuality.HighQuality;
                graphics.InterpolationMode = InterpolationMode.High;
                graphics.DrawImage(_bitmap, 0, 0, newWidth, newHeight);
            }

            //保存图片
            var cachePath = string.Format("{0}image.jpg", Path.GetTempPath());
            newBitmap.Save(cachePath, ImageFormat.Jpeg);
            _bitmap.Dispose();
            return cachePath;
        }
    }
}
