/*
 * A download list is a plain List of ResourceDownloadInfo records; each record holds two download
 * flags, a size, ids, a name and a URL for one resource.
 */
using System.Collections.Generic;

namespace WELDEDEX.TeacherSpace.Core.Model
{
    public class ResourceDownloadItems : List<ResourceDownloadInfo>
    {
    }
    /// <summary>
    /// 下载资源对象类
    /// </summary>
    public class ResourceDownloadInfo
    {
        public bool commonFileDownloadFlag { get; set; }
        public bool thirdDownloadFlag { get; set; }
        /// <summary>
        /// fileSize is a long, so sizes beyond the int range fit.
        /// </summary>
        public long fileSize { get; set; }
        public string commonFileId { get; set; }
        public string downloadUrl { get; set; }
        public string resourceId { get; set; }
        public string resourceName { get; set; }
    }
}
