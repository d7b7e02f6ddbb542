/*
 * Serializable record of one version entry, carried in VersionResponse.result. Every field,
 * including the flags, codes and release time, is a string that callers must parse themselves.
 */
using System;

namespace IxneRix.updater
{
    /// <summary>  更新的信息 </summary>
    [Serializable]
    public class VersionInfo
    {

        public string appId { get; set; }
        public string appCode { get; set; }
        public string downloadUrl { get; set; }
        public string forceFlag { get; set; }
        public string forceVersion { get; set; }
        public string id { get; set; }
        public string memo { get; set; }
        public string minVersionCode { get; set; }
        public string noactionVersion { get; set; }
        public string optionalVersion { get; set; }
        public string platform { get; set; }
        public string releaseTime { get; set; }
        public string validFlag { get; set; }
        /// <summary>
        /// Comparing versionCode as text puts "10" before "9", so parse it before ordering
        /// versions.
        /// </summary>
        public string versionCode { get; set; }
        public string versionName { get; set; }
    }

}
