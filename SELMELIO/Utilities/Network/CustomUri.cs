using System;
using System.IO;

namespace SELMELIO.Utilities.Network
{
    public static class CustomUri
    {
        /// <summary>本地路径的file:/// URI（相对路径以程序目录为准）；已是URI时原样返回</summary>
        public static string MakeLocalUri(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }
            if (Uri.TryCreate(path, UriKind.Absolute, out Uri uri) && !uri.IsFile)
            {
                return path;
            }
            string full = Path.IsPathRooted(path) ? path : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
            return new Uri(full).AbsoluteUri;
        }
    }
}
