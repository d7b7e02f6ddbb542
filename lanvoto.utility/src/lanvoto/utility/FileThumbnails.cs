/*
 * StringImageConverter将文件转为图片所需的：文件的缩略图缓存路径、Windows外壳的缩略图
 * (文档的首页、视频的一帧)、加载本地图片，以及从资源服务器获取不在磁盘上的文件
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using SELMELIO.Utilities;
using SELMELIO.ZaldeNix;

namespace lanvoto.utility
{
    /// <summary>本地文件及其缩略图的缓存位置</summary>
    public class FileInfoPoco
    {
        public FileInfoPoco(string path)
        {
            FilePath = path;
            InUsePath = path;
            // 键含写入时间，文件改动后生成新的缩略图
            string key = new Md5Helper().GetMd5(Path.GetFullPath(path).ToLower() + "|" + File.GetLastWriteTimeUtc(path).Ticks);
            ImageCache = Path.Combine(LantevanPathHelper.GetDataTempFolder(), "thumbs", key + ".png");
        }

        public string FilePath { get; private set; }

        /// <summary>生成缩略图的文件</summary>
        public string InUsePath { get; private set; }

        public string ImageCache { get; private set; }
    }

    /// <summary>文档与视频的缩略图，写到文件的ImageCache</summary>
    public static class OfficeThumberHelper
    {
        public static string OfficeThumbnailPage(string path)
        {
            return ShellThumbnail(path);
        }

        public static string OfficeThumbnailPagePdf(string path)
        {
            return ShellThumbnail(path);
        }

        public static string VideoThumbnailPage(string path)
        {
            return ShellThumbnail(path);
        }

        /// <summary>外壳的缩略图(没有时为类型图标)；失败时为Setting.DefaultImage</summary>
        private static string ShellThumbnail(string path)
        {
            IntPtr hbitmap = IntPtr.Zero;
            try
            {
                string cache = new FileInfoPoco(path).ImageCache;
                IShellItemImageFactory factory;
                SHCreateItemFromParsingName(Path.GetFullPath(path), IntPtr.Zero, typeof(IShellItemImageFactory).GUID, out factory);
                if (factory.GetImage(new NativeSize { Width = 256, Height = 256 }, 0, out hbitmap) != 0)
                {
                    return Setting.DefaultImage;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(cache));
                using (var bitmap = System.Drawing.Image.FromHbitmap(hbitmap))
                {
                    bitmap.Save(cache, System.Drawing.Imaging.ImageFormat.Png);
                }
                return cache;
            }
            catch (Exception)
            {
                return Setting.DefaultImage;
            }
            finally
            {
                if (hbitmap != IntPtr.Zero)
                {
                    DeleteObject(hbitmap);
                }
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct NativeSize
        {
            public int Width;
            public int Height;
        }

        [ComImport, System.Runtime.InteropServices.Guid("bcc18b79-ba16-442f-80c4-8a59c30c463b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IShellItemImageFactory
        {
            [PreserveSig]
            int GetImage(NativeSize size, int flags, out IntPtr phbm);
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
        private static extern void SHCreateItemFromParsingName(string path, IntPtr pbc, [MarshalAs(UnmanagedType.LPStruct)] System.Guid riid, out IShellItemImageFactory factory);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);
    }

    public static class RsHand
    {
        public static BitmapImage BitmapFromFileLocal(string path)
        {
            return ImageHelper.CreateBitmapImage(path);
        }
    }

    /// <summary>从资源服务器获取不在磁盘上的文件</summary>
    public static class FileRequestDispatcher
    {
        /// <summary>资源路径在GlobalConfig.DFlags服务器上的地址；URL保持不变</summary>
        public static string MakePath(this string path)
        {
            return TransFileCommonHelper.GetResUrl(GlobalConfig.DFlags, path);
        }

        /// <summary>下载一次到Download文件夹，FilePath为本地副本</summary>
        public static FileInfoPoco DownloadFromWeb(string url)
        {
            string local = FileHelper.GetFileFullNameByUrlPath(url);
            if (!File.Exists(local))
            {
                new HttpHelper().HttpDownFile(url, local);
            }
            return new FileInfoPoco(local);
        }
    }
}
