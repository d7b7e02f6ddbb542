using System;
using System.IO;
using System.Windows.Media.Imaging;
using DrawingImageFormat = System.Drawing.Imaging.ImageFormat;

namespace SELMELIO.Utilities
{
    /// <summary>图片的像素尺寸</summary>
    public class BitmapInfo
    {
        public int PixelWidth { get; set; }

        public int PixelHeight { get; set; }
    }

    public static class ImageHelper
    {
        /// <summary>把图片文件整个读入内存（不占用文件）</summary>
        public static BitmapImage CreateBitmapImage(string imagePath)
        {
            if (string.IsNullOrEmpty(imagePath) || !File.Exists(imagePath))
            {
                return null;
            }
            using (var fs = File.OpenRead(imagePath))
            {
                return CreateBitmapImage(fs, 0, 0);
            }
        }

        /// <summary>从流的开头按给定尺寸解码图片（0保持原尺寸）</summary>
        public static BitmapImage CreateBitmapImage(Stream stream, int width, int height)
        {
            if (stream == null)
            {
                return null;
            }
            if (stream.CanSeek)
            {
                stream.Position = 0;
            }
            var image = new BitmapImage();
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.OnLoad;
            if (width > 0)
            {
                image.DecodePixelWidth = width;
            }
            if (height > 0)
            {
                image.DecodePixelHeight = height;
            }
            image.StreamSource = stream;
            image.EndInit();
            image.Freeze();
            return image;
        }

        /// <summary>不解码整张图片读取像素尺寸；流会回到原位置</summary>
        public static BitmapInfo GetBitmapInfo(Stream stream)
        {
            long start = stream.CanSeek ? stream.Position : 0;
            var frame = BitmapFrame.Create(stream, BitmapCreateOptions.DelayCreation, BitmapCacheOption.None);
            var info = new BitmapInfo { PixelWidth = frame.PixelWidth, PixelHeight = frame.PixelHeight };
            if (stream.CanSeek)
            {
                stream.Position = start;
            }
            return info;
        }

        /// <summary>把位图保存为Jpeg、Png、Bmp、Gif或Tiff；失败返回false</summary>
        public static bool SaveBitmapToFile(BitmapSource bitmap, string filePath, DrawingImageFormat format)
        {
            if (bitmap == null || string.IsNullOrEmpty(filePath))
            {
                return false;
            }
            try
            {
                BitmapEncoder encoder;
                if (format.Equals(DrawingImageFormat.Png))
                {
                    encoder = new PngBitmapEncoder();
                }
                else if (format.Equals(DrawingImageFormat.Bmp))
                {
                    encoder = new BmpBitmapEncoder();
                }
                else if (format.Equals(DrawingImageFormat.Gif))
                {
                    encoder = new GifBitmapEncoder();
                }
                else if (format.Equals(DrawingImageFormat.Tiff))
                {
                    encoder = new TiffBitmapEncoder();
                }
                else
                {
                    encoder = new JpegBitmapEncoder();
                }
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                using (var fs = File.Create(filePath))
                {
                    encoder.Save(fs);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logs.LogHelper.Instance.Error(ex);
                return false;
            }
        }
    }
}
