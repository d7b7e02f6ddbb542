using System;
using System.Collections.Generic;

namespace WELDEDEX.TeacherSpace.Core.Model
{
    /// <summary>
    /// 课程用户
    /// </summary>
    [Serializable]
    public class CourseUser
    {
        public CourseUser()
        {
            MachineCode = new List<string>();
        }
        /// <summary>
        /// 用户Id
        /// </summary>
        public string UserId { get; set; }
        /// <summary>
        /// 姓名
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// 标识码
        /// </summary>
        public List<string> MachineCode { get; set; }
        /// <summary>
        /// 导出日期
        /// </summary>
        public string ExportDate { get; set; }
        /// <summary>
        /// 过期日期（天数）
        /// </summary>
        public int ExpireDate { get; set; }
    }
}
