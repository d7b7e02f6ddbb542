/*
 * Records, for one machine, the installed client version, whether installation has completed, and
 * when the record was last updated.
 */
using Helper;
using System;
using WELDEDEX.TeacherSpace.Common.HelperCommon;

namespace WELDEDEX.TeacherSpace.Core.Model
{
    [Serializable]
    public class InstallInfo
    {
        /// <summary>
        /// 机器标识
        /// </summary>
        public string MachineId { get; set; }

        /// <summary>
        /// 客户端程序版本
        /// </summary>
        public string AppVersion { get; set; }

        public DateTime LastUpdateTime { get; set; }

        public bool IsInstall { get; set; }
    }
}
