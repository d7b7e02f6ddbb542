using SELMELIO.Configuration;

namespace lanvoto.user
{
    public static class UserManager
    {
        /// <summary>
        /// 退出登录：清除当前用户
        /// </summary>
        public static void ExitLogin()
        {
            LoginContext.LoginId = null;
        }
    }
}
