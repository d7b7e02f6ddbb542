using WELDEDEX.TeacherSpace.Core.Model;
using System;
using System.Threading.Tasks;

namespace WELDEDEX.TeacherSpace.Application.UserInfoData
{
    /// <summary>
    /// 用户相关信息接口
    /// </summary>
    public interface IUserInfoService
    {
        /// <summary>
        /// 获取个人中心
        /// </summary>
        Task<PersonalCenterInfo> GetPersonalCenter();

        /// <summary>
        /// 获取首页数据信息
        /// </summary>
        Task<IndexInfo> Index();

        /// <summary>
        /// 获取头部支持任务数
        /// </summary>
        Task<PointNum> GetPointNum();
    }
}
