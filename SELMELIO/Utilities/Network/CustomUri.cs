using System;
using System.IO;

namespace SELMELIO.Utilities.Network
{
    public static class CustomUri
    {
        /// <summary>file:/// URI of a local path (relative paths are taken from the app folder); the text back when it already is a URI.</summary>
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
