using SELMELIO.Models;

namespace lanvoto.core.Global
{
    /// <summary>
    /// 用户中心：功能是否开通、操作是否可用
    /// </summary>
    public class UserCenterService
    {
        public bool HasPermission(ReaderUserInfo user, string function)
        {
            return user != null && user.Permissions.Contains(function);
        }

        public bool CheckOperate(ReaderUserInfo user, string operate)
        {
            return user != null && user.IsLogined && user.Operates.Contains(operate);
        }
    }

    public class UserAPIService
    {
        private readonly UserCenterService mUserCenter = new UserCenterService();

        public UserCenterService GetUserCenterService()
        {
            return mUserCenter;
        }
    }

    public static class UserTools
    {
        public static UserAPIService APIService { get; } = new UserAPIService();
    }

    public static class UserServiceAPI
    {
        /// <summary>
        /// 资源服务器地址（不带结尾的 /）
        /// </summary>
        public static string GetServerPath()
        {
            return (GlobalConfig.ApiPath ?? "").TrimEnd('/');
        }
    }
}
