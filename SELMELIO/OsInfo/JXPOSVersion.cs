using System;

namespace SELMELIO.OsInfo
{
    /// <summary>Windows property key (PROPERTYKEY: format id and property id).</summary>
    public struct PropertyKey
    {
        public Guid FormatId;
        public int PropertyId;
    }

    /// <summary>Which Windows the program runs on, read once.</summary>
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
