namespace SELMELIO.Models
{
    /// <summary>
    /// Process-wide settings shared by the reader libraries.
    /// </summary>
    public static class GlobalConfig
    {
        /// <summary>
        /// Kind of a library resource.
        /// </summary>
        public enum LIB_RES_FLAG
        {
            ELET
        }

        /// <summary>Root address (folder or URL) of the local web pages of the course client.</summary>
        public static string ApiPath { get; set; } = "http://127.0.0.1/";

        /// <summary>Key passed to the course pages with knowledge requests.</summary>
        public static string DataTextKey { get; set; } = "";

        /// <summary>Source of book knowledge (DataText.DataTextLocal: the local database).</summary>
        public static DataText DataText { get; } = new DataText();

        /// <summary>Device that file addresses resolve to by default.</summary>
        public static DeviceFlags DFlags { get; set; } = DeviceFlags.PC;
    }
}
