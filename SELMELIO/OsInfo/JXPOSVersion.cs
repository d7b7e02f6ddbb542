using System;

namespace SELMELIO.OsInfo
{
    /// <summary>Windows属性键（PROPERTYKEY：格式id和属性id）</summary>
    public struct PropertyKey
    {
        public Guid FormatId;
        public int PropertyId;
    }

    /// <summary>程序运行的Windows版本，只读取一次</summary>
    public static class JXPOSVersion
    {
        public static bool HasGetVersion { get; private set; }

        public static bool IsWin7 { get; private set; }

        public static void GetVersionFromProperty()
        {
            var os = Environment.OSVersion;
            IsWin7 = os.Platform == PlatformID.Win32NT && os.Version.Major == 6 && os.Version.Minor == 1;
            HasGetVersion = true;
        }
    }
}
