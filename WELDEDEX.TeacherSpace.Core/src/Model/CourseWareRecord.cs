using System;
using System.Collections.Generic;

namespace WELDEDEX.TeacherSpace.Core.Model
{
    [Serializable]
    public class CourseWareRecord
    {
        /// <summary>
        /// 课程Id
        /// </summary>
        public string CourseId { get; set; }

        /// <summary>
        /// 资源明细
        /// </summary>
        public List<CourseFileItem> Items { get; set; } = new List<CourseFileItem>();

    }


    [Serializable]
    public class CourseFileItem
    {
        public CourseFileItem()
        {
            DownloadPercent = 0;
            State = EFileState.None;
        }

        /// <summary>
        /// 资源Id
        /// </summary>
        public string ResourceId { get; set; }

        /// <summary>
        /// 文件Id
        /// </summary>
        public string FileId { get; set; }

        /// <summary>
        /// 资源名称
        /// </summary>
        public string ResourceName { get; set; }

        /// <summary>
        /// 文件名称
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 本地路径
        /// </summary>
        public string LocalPath { get; set; }

        /// <summary>
        /// 进度
        /// </summary>
        public int DownloadPercent { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        public long FileSize { get; set; }

        /// <summary>
        /// 下载状态
        /// </summary>
        public EFileState State { get; set; }

        /// <summary>
        /// 哈希值
        /// </summary>
        public string FileHash { get; set; }

       
        public DateTime LastUpdateTime { get; set; }
    }
}
