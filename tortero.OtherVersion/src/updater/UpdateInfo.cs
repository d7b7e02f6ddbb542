/*
 * Plain data classes for update information. UpdateInfo describes one package, VersionInfo carries
 * the version rules a server sends, and VersionResponse wraps a VersionInfo with a code and a
 * message. All version numbers and flags are strings, so comparing them as numbers needs parsing
 * first.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

namespace IxneRix.updater
{
    [Serializable]
    public class UpdateInfo
    {
        /// <summary>
        /// 应用程序名称
        /// </summary>
        public string AppName { get; set; }

        /// <summary>
        /// 应用程序版本号
        /// </summary>
        public string AppVersion { get; set; }

        public string RequiredMinVersion { get; set; }

        /// <summary>
        /// 生成MD5
        /// </summary>
        public Guid MD5 { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        private string _desc;
        public string Desc
        {
            get
            {
                return this._desc;
            }
            set
            {
                // Splitting on both '\r' and '\n' with RemoveEmptyEntries drops blank lines and
                // evens out line endings: "a\r\n\r\nb" is stored as "a" + Environment.NewLine +
                // "b". A null value throws NullReferenceException from Split.
                this._desc = string.Join(Environment.NewLine, value.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
            }
        }
        /// <summary>
        /// 下载url
        /// </summary>
        public string downFileUrl { get; set; }
        
    }

    /// <summary>
    /// Flags such as forceFlag and validFlag hold text like "1" or "0", not bools, so checks must
    /// compare strings.
    /// </summary>
    [Serializable]
    public class VersionInfo
    {
        /// <summary>
        /// AppId
        /// </summary>
        public string appId { get; set; }

        /// <summary>
        /// AppCode
        /// </summary>
        public string appCode { get; set; }

        /// <summary>
        /// 升级信息下载地址
        /// </summary>
        public string downloadUrl { get; set; }

        /// <summary>
        /// 标识是否强制升级，1：强制升级    0：可选升级
        /// </summary>
        public string forceFlag { get; set; }

        /// <summary>
        /// 强制升级版本号之前的版本都需要升级
        /// </summary>
        public string forceVersion { get; set; }

        /// <summary>
        /// 自动生成ID
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string memo { get; set; }

        /// <summary>
        /// 最小code，小于此code能升级，大于code如果不是forceFlag强制则弹出可选升级，反之不弹
        /// </summary>
        public string minVersionCode { get; set; }

        /// <summary>
        /// forceVersion之上的大于版本号不弹框提示升级
        /// </summary>
        public string noactionVersion { get; set; }

        /// <summary>
        /// 可选升级是提示用户“是否升级”的版本号，当forceFlag=0时生效
        /// </summary>
        public string optionalVersion { get; set; }

        /// <summary>
        /// 平台：1：android，2：ios，3：windows，4：linux，5：osX
        /// </summary>
        public string platform { get; set; }

        /// <summary>
        /// 版本发布时间(yyyy/MM/dd)
        /// </summary>
        public string releaseTime { get; set; }

        /// <summary>
        /// 重定义是否有效   1:有效  0 ：无效
        /// </summary>
        public string validFlag { get; set; }

        /// <summary>
        /// 版本号
        /// </summary>
        public string versionCode { get; set; }

        /// <summary>
        /// 版本名称
        /// </summary>
        public string versionName { get; set; }

    }

    /// <summary>
    /// Envelope for a version query: code and message describe the call, and result holds the
    /// VersionInfo, which stays null when the JSON has no result.
    /// </summary>
    [Serializable]
    public class VersionResponse
    {
        /// <summary>
        /// 返回码的相关信息
        /// </summary>
        public string code { get; set; }
        /// <summary>
        /// 接口返回的message
        /// </summary>
        public string message { get; set; }
        /// <summary>
        /// 版本数据体
        /// </summary>
        public VersionInfo result { get; set; }
    }
}
