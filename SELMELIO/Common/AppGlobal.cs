using System.Threading;

namespace SELMELIO.Common
{
    /// <summary>The signed-in user and the device, as reported with downloads.</summary>
    public class CurrUserInfo
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string ClientID { get; set; }

        public string ParentApp { get; set; }

        public string TbVersion { get; set; }

        public string Brand { get; set; }

        public string Model { get; set; }

        public string OS { get; set; }

        public string OSVer { get; set; }
    }

    /// <summary>Process-wide state of the textbook client (current user, download counters, UI context).</summary>
    public static class AppGlobal
    {
        public static string CurrUserId { get; set; }

        public static CurrUserInfo CurrUserInfo { get; set; } = new CurrUserInfo();

        public static string CurrPlatformName { get; set; }

        /// <summary>Textbooks downloading now.</summary>
        public static int DownloadingTBCount { get; set; }

        /// <summary>Textbooks in the download queue.</summary>
        public static int BTSCount { get; set; }

        /// <summary>UI context to post state changes to (null: run them in place).</summary>
        public static SynchronizationContext SynchronizationContext { get; set; }
    }
}
