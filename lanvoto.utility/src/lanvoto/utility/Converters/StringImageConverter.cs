/*
 * Maps a file path to the path of an image that stands for it, and exposes that as a one-way WPF
 * value converter. Documents and videos resolve to a cached thumbnail when one exists, otherwise
 * to one produced by OfficeThumberHelper; image files map to themselves; anything else, empty
 * input included, maps to Setting.DefaultImage. ConvertFromWithHttp follows the same rules but
 * first downloads a path that is not on disk, and BitmapFrom turns a resolved path into a bitmap.
 */
using SELMELIO.Data;
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using SELMELIO.Utilities;
using System.Windows;
using SELMELIO.Windows;
using System.IO;
using System.Windows.Controls;
using System.IO.Compression;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;

namespace lanvoto.utility.Converters
{
    /// <summary>
    /// 图片/视频对象转换器
    /// 备注：该转换器支持转换的视频文件的缩略图
    /// </summary>
    [ValueConversion(typeof(string), typeof(BitmapImage))]
    public class StringImageConverter : IValueConverter
    {
        /// <summary>
        /// The class holds no instance state, so this one shared instance can serve every binding.
        /// </summary>
        public static StringImageConverter InstaConverter = new StringImageConverter();

        public static string ConvertFrom(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return Setting.DefaultImage;
            }

            // The extension is lowercased, so "Lesson.PPTX" takes the ".pptx" branch; a name
            // without an extension yields an empty string and goes straight to the image check.
            var ext = Path.GetExtension(path).ToLower();
            if (ext == ".pptx" || ext == ".ppt" || ext == ".xlsx" || ext == ".xls" || ext == ".docx" || ext == ".doc"
                || ext == ".pdf" || ext == ".mp4" || ext == ".avi" || ext == ".ts" || ext == ".mkv" || ext == ".rm" || ext == ".rmvb"
                || ext == ".asf" || ext == ".flv" || ext == ".mpeg" || ext == ".swf" || ext == ".mpg" || ext == ".vob" || ext == ".wmv"
                || ext == ".mov" || ext == ".3gp")
            {
                var finfo = new FileInfoPoco(path);
                // A cached thumbnail wins, so no thumbnail is generated again for the same file.
                if (FileHelper.Exists(finfo.ImageCache))
                {
                    return finfo.ImageCache;
                }

                if (!FileHelper.Exists(finfo.InUsePath))
                {
                    return Setting.DefaultImage;
                }

                // Spreadsheets pass the outer test but match none of these branches: "data.xlsx"
                // with no cached image falls through to the default image.
                if (ext == ".pptx" || ext == ".ppt" || ext == ".docx" || ext == ".doc")
                {
                    return OfficeThumberHelper.OfficeThumbnailPage(finfo.InUsePath);
                }

                if (ext == ".pdf")
                {
                    return OfficeThumberHelper.OfficeThumbnailPagePdf(finfo.InUsePath);
                }

                if (ext == ".mp4" || ext == ".avi" || ext == ".ts" || ext == ".mkv" || ext == ".rm"
                    || ext == ".rmvb" || ext == ".asf" || ext == ".flv" || ext == ".mpeg" || ext == ".swf"
                    || ext == ".mpg" || ext == ".vob" || ext == ".wmv" || ext == ".mov" || ext == ".3gp")
                {
                    return OfficeThumberHelper.VideoThumbnailPage(finfo.InUsePath);
                }

                return Setting.DefaultImage;
            }

            // Only paths outside the document and video list reach here; an image suffix returns
            // the path itself as its own thumbnail.
            if (Setting.IsMathched(path, Setting.ImageSufix))
            {
                return path;
            }
            return Setting.DefaultImage;
        }

        /// <summary>
        /// Returns null for an empty path instead of calling the loader.
        /// </summary>
        public static BitmapImage BitmapFrom(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return null;
            }

            return RsHand.BitmapFromFileLocal(path);
        }

        public static string ConvertFromWithHttp(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return Setting.DefaultImage;
            }

            var ext = Path.GetExtension(path).ToLower();
            if (ext == ".pptx" || ext == ".ppt" || ext == ".xlsx" || ext == ".xls" || ext == ".docx" || ext == ".doc"
                || ext == ".pdf" || ext == ".mp4" || ext == ".avi" || ext == ".ts" || ext == ".mkv" || ext == ".rm" || ext == ".rmvb"
                || ext == ".asf" || ext == ".flv" || ext == ".mpeg" || ext == ".swf" || ext == ".mpg" || ext == ".vob" || ext == ".wmv"
                || ext == ".mov" || ext == ".3gp")
            {
                // A path missing on disk is treated as remote: MakePath turns it into a URL, the
                // file is downloaded, and the local copy's path is then resolved as ConvertFrom does.
                if (!FileHelper.Exists(path))
                {
                    var url = path.MakePath();
                    var mpath = FileRequestDispatcher.DownloadFromWeb(url);
                    path = mpath.FilePath;
                    return ConvertFrom(path);
                }
                else
                {
                    // Unlike ConvertFrom, this branch has no in-use-path check and goes straight
                    // from the cache to generation.
                    var finfo = new FileInfoPoco(path);
                    if (FileHelper.Exists(finfo.ImageCache))
                    {
                        return finfo.ImageCache;
                    }

                    if (ext == ".pptx" || ext == ".ppt" || ext == ".docx" || ext == ".doc")
                    {
                        return OfficeThumberHelper.OfficeThumbnailPage(finfo.InUsePath);
                    }

                    if (ext == ".pdf")
                    {
                        return OfficeThumberHelper.OfficeThumbnailPagePdf(finfo.InUsePath);
                    }

                    if (ext == ".mp4" || ext == ".avi" || ext == ".ts" || ext == ".mkv" || ext == ".rm"
                        || ext == ".rmvb" || ext == ".asf" || ext == ".flv" || ext == ".mpeg" || ext == ".swf"
                        || ext == ".mpg" || ext == ".vob" || ext == ".wmv" || ext == ".mov" || ext == ".3gp")
                    {
                        return OfficeThumberHelper.VideoThumbnailPage(finfo.InUsePath);
                    }

                    return Setting.DefaultImage;
                }
            }

            if (Setting.IsMathched(path, Setting.ImageSufix))
            {
                // An image not on disk is downloaded and the local copy's path is returned instead
                // of the input.
                if (!FileHelper.Exists(path))
                {
                    var url = path.MakePath();
                    var mpath = FileRequestDispatcher.DownloadFromWeb(url);
                    return mpath.FilePath;
                }
                return path;
            }
            return Setting.DefaultImage;
        }

        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The path comes from the converter parameter, not the bound value; appending an empty
            // string turns a null parameter into text before it is made absolute.
            var path = System.IO.Path.GetFullPath(parameter + "");

            return ConvertFrom(path);
        }

        /// <summary>
        /// The converter is one-way; writing back yields null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
