using System.Collections.Generic;

namespace WELDEDEX.TeacherSpace.Model
{
    /// <summary>
    /// 资源信息
    /// </summary>
    public class ResourceInfo
    {
        /// <summary>
        /// 课件ID
        /// </summary>
        public string CourseId { set; get; }

        /// <summary>
        /// 资源信息集合
        /// </summary>
        public List<ResourceItem> Items { set; get; } = new List<ResourceItem>();
    }

    /// <summary>
    /// 资源信息
    /// </summary>
    public class ResourceItem
    {
        /// <summary>
        /// 资源ID
        /// </summary>
        public string ResourceId { set; get; }

        public string StateMsg { set; get; }

        public int State { set; get; }
    }

    /// <summary>
    /// 课件信息
    /// </summary>
    public class CourseInfo
    {
        /// <summary>
        /// 课件ID
        /// </summary>
        public string CourseId { set; get; }
    }

    public class SetConfig
    {
        public bool? vbnoclose { set; get; }
        public bool? save { set; get; }
    }

    public enum RState
    {
        None,
        Transfering,
        Success,
        Error
    }
}
