using WELDEDEX.TeacherSpace.Core.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace WELDEDEX.TeacherSpace.Application
{
    public interface ICourseFile
    {
        long DownloadSize { get; set; }

        /// <summary>
        /// 获取课程文件信息
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="token"></param>
        /// <param name="account"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        CourseInfo GetCourseInfo(string courseId, string token, string account, string password);
        /// <summary>
        /// 打包课程文件
        /// </summary>
        /// <param name="courseInfo"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        string PackCourseFile(CourseInfo courseInfo, string fileName);

        /// <summary>
        /// 下载课程文件
        /// </summary>
        /// <param name="courseInfo"></param>
        /// <returns></returns>
        Task DownloadCourseFile(CourseInfo courseInfo);
        /// <summary>
        /// 解析课程文件
        /// </summary>
        /// <returns></returns>
        CourseFileInfo ParseCourseFile(string fileName);

        /// <summary>
        /// 课程资源下载地址替换为本地下载路径
        /// </summary>
        /// <param name="resources"></param>
        void UpdateDownloadUrl(List<ResourceItem> resources);
    }
}
