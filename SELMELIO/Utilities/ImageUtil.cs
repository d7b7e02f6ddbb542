using System;

namespace SELMELIO.Utilities
{
    public static class ImageUtil
    {
        /// <summary>把下载的封面按原尺寸保存为destPath处的JPEG；读不出时返回false</summary>
        public static bool CreateBigCoverImage(string srcPath, string destPath)
        {
            try
            {
                var image = ImageHelper.CreateBitmapImage(srcPath);
                return image != null && ImageHelper.SaveBitmapToFile(image, destPath, System.Drawing.Imaging.ImageFormat.Jpeg);
            }
            catch (Exception ex)
            {
                Logs.LogHelper.Instance.Error(ex);
                return false;
            }
        }
    }
}
