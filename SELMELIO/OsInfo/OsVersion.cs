using System;

namespace SELMELIO.OsInfo
{
    /// <summary>代码用来比较的Windows版本（Environment.OSVersion.Version）</summary>
    public static class OsVersion
    {
        public static readonly Version Windows10 = new Version(10, 0);

        public static readonly Version Windows10RTM = new Version(10, 0, 10240);

        public static readonly Version Win10 = Windows10;
    }

    public static class OsExtensions
    {
        public static bool IsLessThan(this OperatingSystem os, Version version)
        {
            return os.Platform == PlatformID.Win32NT && os.Version < version;
        }
    }
}
