/*
 * Plain data shapes for a version check reply. VersionResponse holds a code, a message and one
 * VersionInfo as its result. VersionInfo stores every field as a string, including version codes,
 * flags and the release time, so any numeric comparison or flag parsing happens outside these
 * classes. Both classes are marked Serializable.
 */
using System;

namespace WELDEDEX.TeacherSpace.Common.VersionUpdate
{
    [Serializable]
    public class VersionInfo
    {
        public string appId { get; set; }

        public string appCode { get; set; }
        public string downloadUrl { get; set; }
        public string forceFlag { get; set; }
        public string forceVersion { get; set; }
        public string id { get; set; }
        //升级说明--强制更新升级提示说明
        public string memo { get; set; }

        //最低版本强制升级
        public string minVersionCode { get; set; }
        //用户可以选择升级但是不升级的最新版本号
        public string noactionVersion { get; set; }
        //可选升级开始版本
        public string optionalVersion { get; set; }
        public string platform { get; set; }
        public string releaseTime { get; set; }
        //是否有效1有效0无效
        public string validFlag { get; set; }

        public string versionCode { get; set; }
        public string versionName { get; set; }

        public string title { get; set; }
    }


    [Serializable]
    public class VersionResponse
    {
        public VersionResponse()
        {
        }

        public string code { get; set; }
        public string message { get; set; }
        public VersionInfo result { get; set; }
    }
}
