/*
 * 注册表辅助与缩略图转换器共用的路径与图片规则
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

        // 注册的包扩展名所用的打开程序
        public static string AppUIPath = (Assembly.GetEntryAssembly() ?? typeof(Setting).Assembly).Location;

        public static string DefaultImage = Path.Combine(StartupPath, "res", "default.png");

        public static string[] ImageSufix = { ".jpg", ".jpeg", ".png", ".bmp", ".gif" };

        // 路径的扩展名(不区分大小写)为其中一个后缀时为true
        public static bool IsMathched(string path, string[] sufix)
        {
            var ext = Path.GetExtension(path ?? "");
            return sufix.Any(s => string.Equals(s, ext, StringComparison.OrdinalIgnoreCase));
        }
    }
}
