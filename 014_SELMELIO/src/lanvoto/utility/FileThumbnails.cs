/*
 * What StringImageConverter needs to turn a file into a picture: the file's thumbnail cache path,
 * thumbnails from the Windows shell (first page of a document, a frame of a video), loading a
 * local image, and fetching a file that is not on disk from the resource server.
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
    /// <summary>A local file and where its thumbnail is cached.</summary>
    public class FileInfoPoco
    {
        public FileInfoPoco(string path)
        {
            FilePath = path;
            InUsePath = path;
            // The key holds the write time, so a changed file gets a new thumbnail.
            string key = new Md5Helper().GetMd5(Path.GetFullPath(path).ToLower() + "|" + File.GetLastWriteTimeUtc(path).Ticks);
            ImageCache = Path.Combine(LantevanPathHelper.GetDataTempFolder(), "thumbs", key + ".png");
        }

        public string FilePath { get; private set; }

        /// <summary>The file the thumbnail is made from.</summary>
        public string InUsePath { get; private set; }

        public string ImageCache { get; private set; }
    }

    /// <summary>Thumbnails of documents and videos, written to the file's ImageCache.</summary>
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

        /// <summary>The shell's thumbnail (the type's icon when it has none); Setting.DefaultImage on failure.</summary>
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

    /// <summary>Fetches files that are not on disk from the resource server.</summary>
    public static class FileRequestDispatcher
    {
        /// <summary>The address of a resource path on the server of GlobalConfig.DFlags; URLs stay as they are.</summary>
        public static string MakePath(this string path)
        {
            return TransFileCommonHelper.GetResUrl(GlobalConfig.DFlags, path);
        }

        /// <summary>Downloads once into the Download folder; FilePath is the local copy.</summary>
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
