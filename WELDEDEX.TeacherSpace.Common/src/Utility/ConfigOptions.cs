/*
 * Option objects for general settings. A new ConfigOptions starts with a Normal instance whose
 * defaults are Remember off, CloseQuit on and GPU use allowed.
 */
namespace WELDEDEX.TeacherSpace.Common.Utility
{
    public class ConfigOptions
    {
        public NormalOption Normal { get; set; } = new NormalOption();
    }

    public class NormalOption
    {
        /// <summary>
        /// 记住密码
        /// </summary>
        public bool Remember { get; set; }

        /// <summary>
        /// 设置点击关闭按钮时，退出应用程序
        /// </summary>
        public bool CloseQuit { get; set; }

        /// <summary>
        /// 禁用GPU
        /// </summary>
        public bool IsGPUForbidden { get; set; }

        public NormalOption()
        {
            Remember = false;
            CloseQuit = true;
            IsGPUForbidden = false;
        }
    }
}
