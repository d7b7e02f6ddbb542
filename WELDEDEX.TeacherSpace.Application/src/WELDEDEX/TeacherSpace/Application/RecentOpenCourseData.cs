using System;
using System.Collections.Generic;

namespace WELDEDEX.TeacherSpace.Application
{
    [Serializable]
    public class OpenCourseInfo
    {
        public List<OpenCourseItem> OpenedItems { get; set; } = new List<OpenCourseItem>();
        public string CourseUserId { get; set; }
        public DateTime LastOpened { get; set; }
        /// <summary>
        /// 打开课程失败的记录
        /// </summary>
        public List<OpenFailed> OpenedFailedItems { get; set; } = new List<OpenFailed>();
    }
    [Serializable]
    public class OpenFailed
    {
        /// <summary>
        /// 课程ID
        /// </summary>
        public string CourseId { get; set; }
        /// <summary>
        /// 最后失败的时间
        /// </summary>
        public DateTime LastFailed { get; set; }
        /// <summary>
        /// 失败次数
        /// </summary>
        public int Count { get; set; }
    }
    [Serializable]
    public class OpenCourseItem
    {
        public string CourseId { get; set; }
        public string LoginId { get; set; }
        public string CourseUserId { get; set; }
        public DateTime LastOpened { get; set; }
    }


}
