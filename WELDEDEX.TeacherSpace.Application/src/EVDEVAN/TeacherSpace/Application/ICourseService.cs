using System.Collections.Generic;
using WELDEDEX.TeacherSpace.Core.Model;
using WELDEDEX.TeacherSpace.Application.RequestData;
using WELDEDEX.TeacherSpace.Common;
using static WELDEDEX.TeacherSpace.Application.RequestData.UploadResourceDto;

namespace EVDEVAN.TeacherSpace.Application
{
    /// <summary>
    /// 课程服务接口
    /// </summary>
    public interface ICourseService
    {
        #region 获取课程信息
        /// <summary>
        /// 根据id获取课程信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Course GetCourseById(string id);
        /// <summary>
        /// 根据课程Id获取课程详情数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        List<CourseDetail> GetCourseDetailById(string id);

        /// <summary>
        /// 根据课程Id获取它下面的所有附件
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        ResponseResult<List<CourseDetail>> GetListFileIdByCourseId(string id);

        /// <summary>
        /// 根据UserID获取用户信息
        /// </summary>
        /// <param name="userID"></param>
        /// <returns></returns>
        WELDEDEX.TeacherSpace.Core.User GetCourseUser(string userID);
        /// <summary>
        /// 记录导出课程操作
        /// </summary>
        CourseExportRecord AddExportRecord(CourseExportRecord record);
        /// <summary>
        /// 记录教师端课程授课操作
        /// </summary>
        CourseOpenRecord AddOpenRecord(CourseOpenRecord record);
        /// <summary>
        /// 获取资源下载地址
        /// </summary>
        ResourceDownloadItems GetResourceDownloadAddress(List<string> resIds);
        /// <summary>
        /// 获取资源问卷
        /// </summary>
        string GetExamTest(string id,string resId);
        /// <summary>
        /// 获取课程作业
        /// </summary>
        Homework GetHomeWork(string courseId, string userId,int pNum=1,int pSize=10);
        #endregion

        #region 课程资源使用
        ActiveInfo GetActiveInfo(string resId);
        #endregion

        #region 教辅资源
        /// <summary>
        /// 获取目录树
        /// </summary>
        /// <param name="bookId"></param>
        /// <returns></returns>
        List<BookCatalog> GetBookCatalog(string bookId);
        /// <summary>
        /// 教师空间获取教辅列表（栏目）
        /// </summary>
        /// <returns></returns>
        List<BookInfo> GetBookInfo();
        /// <summary>
        /// 通过电子教材id获取公开电子教材数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        OpenTextBookInfo GetOpenTextbookByEBookId(string id);
        #endregion

        #region 授课资源
        /// <summary>
        /// 上传授课资源资源
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        ResponseResult<ResourceItem> UploadCourseResource(UploadResourceDto data);

        /// <summary>
        /// 替换授课资源
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        ResponseResult<ResourceItem> ReplaceCourseResource(ReplaceCourseResourceDto data);
        #endregion

        #region 课程备课
        /// <summary>
        /// 替换课程资源
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        ResponseResult<string> ReplaceResource(ReplaceResourceDto data);

        /// <summary>
        /// 基于教育部资源库data，替换课程periodID下的资源，在课程周periodId里添加data自定义关系
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        ResponseResult<string> ReplaceResourceMessage(ReplaceResourceMsgDto data);
        #endregion

        #region 智能资源推荐
        ResponseResult<RecommentResourceResponse> GetRecommentResourceName(RecommentResourceNameDto data);
        #endregion

        #region 上课下课
        ResponseResult<bool> StartCourse(string courseId);
        ResponseResult<bool> EndCourse(string courseId, string classId = "");
        #endregion
    }
}
