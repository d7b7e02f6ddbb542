/*
 * Serializable description of one update package: where to download it, the application's name and
 * version, the minimum version that forces an upgrade, a force-update flag and release notes. Desc
 * normalizes line breaks as it is set, and IsMainVersion classifies AppVersion by its fourth
 * component.
 */
using System;
using System.Linq;

namespace IxneRix.updater
{
    [Serializable]
    public class UpdateInfo
    {
        /// <summary>
        /// 当前更新包下载地址
        /// </summary>
        public string downFileUrl { get; set; }
        /// <summary>
        /// 应用程序名称
        /// </summary>
        public string AppName { get; set; }
        /// <summary>
        /// 应用程序版本
        /// </summary>
        public string AppVersion { get; set; }
        /// <summary>
        /// 应用程序版本名称,非数字
        /// </summary>
        public string AppVersionName { get; set; }
        /// <summary>
        /// 强制最低升级版本
        /// </summary>
        public string RequiredMinVersion { get; set; }
        public Guid MD5 { get; set; }
        private string _desc;
        /// <summary>
        /// 版本更新说明
        /// </summary>
        public string Desc
        {
            get { return _desc; }
            set
            {
                // Splitting on both CR and LF and dropping empty pieces removes blank lines and
                // unifies line endings; for example, a\r\n\r\nb becomes a, NewLine, b. A null
                // value throws.
                _desc = string.Join(Environment.NewLine, value.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
            }
        }
        /// <summary>
        /// 强制更新
        /// </summary>
        public bool IsForceUpdate { set; get; }

        public string Title { get; set; }
        /// <summary>
        /// 是否主版本,比如AppVersion=4.2.1.0 主版本为4.2.1
        /// </summary>
        /// <returns></returns>
        public bool IsMainVersion()
        {
            bool flag = false;
            var vs = AppVersion.Split('.');
            if (vs.Length <= 3)
            {
                flag = true;
            }
            //4.3.2.0  改成4.3.2
            else if (vs[3] == "0")
            {
                flag = true;
            }

            return flag;
        }
    }
}
