using System;

namespace WELDEDEX.TeacherSpace
{
    /// <summary>
    /// 首次启动（“安装”）审计记录中上报的本机信息
    /// </summary>
    public class ComputerInfo
    {
        public string MachineName { get; set; }
        public string OSVersion { get; set; }
        public bool Is64BitOS { get; set; }
        public int ProcessorCount { get; set; }
        public string ClrVersion { get; set; }
        public string ScreenSize { get; set; }
        public string ScreenScale { get; set; }
    }

    public static class ComputerInfoHelper
    {
        /// <summary>本机信息；屏幕尺寸和缩放由调用方补充</summary>
        public static ComputerInfo GetComputerInfo()
        {
            return new ComputerInfo
            {
                MachineName = Environment.MachineName,
                OSVersion = Environment.OSVersion.VersionString,
                Is64BitOS = Environment.Is64BitOperatingSystem,
                ProcessorCount = Environment.ProcessorCount,
                ClrVersion = Environment.Version.ToString()
            };
        }
    }
}
