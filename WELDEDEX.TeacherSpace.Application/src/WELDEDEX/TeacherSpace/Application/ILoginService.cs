using System.Collections.Generic;
using WELDEDEX.TeacherSpace.Core;
using WELDEDEX.TeacherSpace.Core.Model;

namespace WELDEDEX.TeacherSpace.Application
{
    public interface ILoginService
    {
        /// <summary>
        /// 账号密码登录
        /// </summary>
        /// <param name="loginInfo"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        UserInfo AccountLogin(LoginInfo loginInfo, ref string message);

        /// <summary>
        /// 手机验证码登录
        /// </summary>
        /// <param name="loginInfo"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        UserInfo ShortMessageLogin(LoginInfo loginInfo, ref string message);

        /// <summary>
        /// 获取验证码
        /// </summary>
        /// <param name="telNum"></param>
        /// <param name="verifyState"></param>
        /// <returns></returns>
        string GetOneCode(string telNum, string verifyState);

        /// <summary>
        /// 获取租户数据
        /// </summary>
        /// <returns></returns>
        List<Tenants> GetTenants();

        /// <summary>
        /// 获取忘记密码验证码
        /// </summary>
        /// <param name="account"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        string GetcodeForgetPassword(string account, string type);

        /// <summary>
        /// 验证身份
        /// </summary>
        /// <param name="verifyUserInfo"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        string VerifyUserInfo(VerifyUserInfo verifyUserInfo, ref string message);

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="info"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        string UpdatePassword(UpdatePasswordInfo info, ref string message);

        /// <summary>
        /// 学校下拉框
        /// </summary>
        /// <param name="unitName"></param>
        /// <returns></returns>
        List<SchoolInfo> GetSchoolList(string unitName, ref string message);

        /// <summary>
        /// 验证注册码是否可用
        /// </summary>
        /// <returns></returns>
        string RegistrationCodeCheck(string unitId, string registrationCode, ref string message);

        UserInfo wxLogin(string oneCode, int subSystemId, ref string message);

        /// <summary>
        /// 微信二维码获取登录账户
        /// </summary>
        /// <param name="appid"></param>
        /// <param name="code"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        string toWxPCLogin(string appid, string code, ref string message);

        /// <summary>
        /// 退出账户登录
        /// </summary>
        /// <returns></returns>
        string LogOutAccount();

    }
}
