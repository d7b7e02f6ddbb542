using System;

namespace WELDEDEX.TeacherSpace.Common.VersionUpdate
{
    public class HotfixConfig
    {
        /// <summary>
        /// 最后一次安装的版本号
        /// </summary>
        public string LastVersion { get; set; }
        /// <summary>
        /// 程序主目录路径
        /// </summary>
        public string FilePath { get; set; }
        /// <summary>
        /// 最后一次安装成功失败标记
        /// </summary>
        public bool IsInstall { get; set; }
        /// <summary>
        /// 更新说明
        /// </summary>
        public string Desc { get; set; }
        /// <summary>
        /// 最后一次用户取消更新时间
        /// </summary>
        public DateTime? LastCancelTime { get; set; }
    }
}
