/*
 * Paths and image rules shared by the registry helper and the thumbnail converter.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace lanvoto.utility
{
    public static class Setting
    {
        public static string StartupPath = AppDomain.CurrentDomain.BaseDirectory;

        // The program the registered package extensions open with.
        public static string AppUIPath = (Assembly.GetEntryAssembly() ?? typeof(Setting).Assembly).Location;

        public static string DefaultImage = Path.Combine(StartupPath, "res", "default.png");

        public static string[] ImageSufix = { ".jpg", ".jpeg", ".png", ".bmp", ".gif" };

        // True when the path's extension (case ignored) is one of the suffixes.
        public static bool IsMathched(string path, string[] sufix)
        {
            var ext = Path.GetExtension(path ?? "");
            return sufix.Any(s => string.Equals(s, ext, StringComparison.OrdinalIgnoreCase));
        }
    }
}
