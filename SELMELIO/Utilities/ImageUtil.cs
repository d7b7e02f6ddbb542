using System;

namespace SELMELIO.Utilities
{
    public static class ImageUtil
    {
        /// <summary>Saves the downloaded cover as a full-size JPEG at destPath; false when it cannot be read.</summary>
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
