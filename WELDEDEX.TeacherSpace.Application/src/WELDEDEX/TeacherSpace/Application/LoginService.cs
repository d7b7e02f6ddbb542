using RestSharp;
using System;
using System.Collections.Generic;
using System.Reflection;
using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.Core.Model;
using WELDEDEX.TeacherSpace.Interface;
using EVDEVAN.TeacherSpace.Application;

namespace WELDEDEX.TeacherSpace.Application
{
    /// <summary>
    /// 登录服务
    /// </summary>
    public class LoginService: RequestService, ILoginService
    {
        private ILog _log;
        AuditingStoreService _auditingStoreService;
        public LoginService(ILog log) 
        {
            _log = log;
            _auditingStoreService = new AuditingStoreService(_log);
        }
        /// <summary>
        /// 账号登录
        /// </summary>
        /// <param name="loginInfo"></param>
        /// <returns></returns>
        public Core.Model.UserInfo AccountLogin(Core.Model.LoginInfo loginInfo,ref string message)
        {
            try
            {
                RestRequest request = new RestRequest("/api/auth/api/v1/user/login", Method.POST);

                request.AddJsonBody(loginInfo);

                var respn = restClient.Post<ResponseResult<Core.Model.UserInfo>>(request);

                if(respn.Data.Code != 0)
                {
                    message = respn.Data.Message;
                }else
                {
                    return respn.Data.Result;
                }
                    
            }
            catch(Exception ex)
            {
                message = "登录失败，可能网络有问题";
                _log.Error(ex, $"{nameof(AccountLogin)} {loginInfo}");
                _auditingStoreService.SaveErrorAsync(ex, "登录失败，可能网络有问题", $"{nameof(AccountLogin)}", "");
            }

            return null;
        }
        /// <summary>
        /// 短信登录
        /// </summary>
        /// <param name="loginInfo"></param>
        /// <returns></returns>
        public Core.Model.UserInfo ShortMessageLogin(Core.Model.LoginInfo loginInfo, ref string message)
        {
            try
            {
                RestRequest request = new RestRequest("/api/auth/api/v1/user/shortMessageLogin", Method.POST);

                request.AddJsonBody(loginInfo);

                var respn = restClient.Post<ResponseResult<Core.Model.UserInfo>>(request);

                if (respn.Data.Code != 0)
                {
                    message = respn.Data.Message;
                }
                else
                {
                    return respn.Data.Result;
                }

            }
            catch(Exception ex)
            {
                message = "登录失败，可能网络有问题";
                _auditingStoreService.SaveErrorAsync(ex, "登录失败，可能网络有问题", $"{nameof(ShortMessageLogin)}", "");
                _log.Error(ex, $"{nameof(ShortMessageLogin)} {loginInfo}");
            }

            return null;
        }
        /// <summary>
        /// 获取验证码
        /// </summary>
        /// <param name="telNum"></param>
        /// <param name="verifyState"></param>
        public string GetOneCode(string telNum,string verifyState)
        {
            try
            {
                RestRequest request = new RestRequest("/api/auth/api/v1/user/getOneCode", Method.GET);

                request.AddParameter("telNum", telNum);
                request.AddParameter("verifyState", verifyState);
                request.AddParameter("getDate", DateTime.Now.ToTicks());
                var resp = restClient.Get<ResponseResult<UserLogin>>(request);

                return resp.Data.Message;
            }
            catch (Exception ex)
            {
                _auditingStoreService.SaveErrorAsync(ex, "获取验证码", $"{telNum},{verifyState}", "");
                _log.Error(ex, $"{nameof(GetOneCode)} {telNum} {verifyState}");
            }

            return null;

        }

        /// <summary>
        /// 获取租户
        /// </summary>
        /// <returns></returns>
        public List<Tenants> GetTenants()
        {
            try
            {
                RestRequest request = new RestRequest("/api/auth/api/v1/tenant/necipub/getTenants", Method.GET);

                request.AddParameter("getDate", DateTime.Now.ToTicks());

                var resp = restClient.Get<ResponseResult<List<Tenants>>>(request);
                if (resp.Data.Code != 0)
                {
                    throw new Exception(resp.Data.ToJson());
                }
                return resp.Data.Result;
            }
            catch (Exception ex)
            {
                _auditingStoreService.SaveErrorAsync(ex, "获取租户", "", "");
                _log.Error(ex, $"{ nameof(GetTenants)}");
            }

            return null;

        }


        /// <summary>
        /// 忘记密码获取验证码
        /// </summary>
        /// <param name="account"></param>
        /// <param name="type"></param>
        public string GetcodeForgetPassword(string account,string type)
        {
            try
            {
                RestRequest request = new RestRequest("/api/auth/api/v1/user/forgetPassword");

                request.AddParameter(type, account);
                request.AddParameter("getDate", DateTime.Now.ToTicks());

                var resp = restClient.Get<ResponseResult<string>>(request);
                if (resp.Data.Code != 0)
                {
                    return resp.Data.Message;
                }
                return resp.Data.Result;
            }
            catch (Exception ex)
            {
                _auditingStoreService.SaveErrorAsync(ex, "忘记密码", $"{account},{type}", "");
                _log.Error(ex, $"{nameof(GetcodeForgetPassword)} {account},{type}");
            }

            return string.Empty;
        }
        /// <summary>
        /// 验证用户信息
        /// </summary>
        /// <param name="verifyUserInfo"></param>
        public string VerifyUserInfo(VerifyUserInfo verifyUserInfo,ref string message)
        {
            try
            {
                RestRequest request = new RestRequest("/api/auth/api/v1/user/verifyUserInfo");

                var body = new
                {
                    verifyUserInfo.code,
                    verifyUserInfo.email,
                    verifyUserInfo.operatingMode,
                    verifyUserInfo.telNum,
                    verifyUserInfo.verifyIdentity
                };

                request.AddJsonBody(body);

                var resp = restClient.Post<ResponseResult<string>>(request);

                if (resp.Data.Code != 0)
                {
                    message = resp.Data.Message;
                    return message;
                }

                return resp.Data.Result;
            }
            catch (Exception ex)
            {
                _auditingStoreService.SaveErrorAsync(ex, "验证用户信息", verifyUserInfo?.ToJson() ?? "", "");
                _log.Error(ex, $"{nameof(VerifyUserInfo)}{verifyUserInfo}");
            }

            return string.Empty;
        }

        /// <summary>
        /// 忘记密码
        /// </summary>
        /// <param name="info"></param>
        public string UpdatePassword(UpdatePasswordInfo info,ref string message)
        {
            try
            {
                RestRequest request = new RestRequest("/api/auth/api/v1/user/updatePassword");


                var body = new
                {
                   info.code,
                   info.email,
                   info.password,
                   info.repeatPassword,
                   info.telNum
                };
                request.AddJsonBody(body);
                var resp = restClient.Post<ResponseResult<string>>(request);
                if (resp.Data.Code != 0)
                {
                    message = resp.Data.Message;
                    return message;
                }

                return resp.Data.Result;
            }
            catch (Exception ex)
            {
                _auditingStoreService.SaveErrorAsync(ex, "修改密码", (info == null ? null : new { info.email, info.telNum }.ToJson()) ?? "", "");
                _log.Error(ex, $"{nameof(UpdatePassword)}{info}");
            }

            return string.Empty;
        }

        /// <summary>
        /// 获取学校列表
        /// </summary>
        /// <param name="unitName"></param>
        /// <returns></returns>
        public List<SchoolInfo> GetSchoolList(string unitName,ref string message)
        {
            try
            {
                RestRequest request = new RestRequest("/api/auth/api/v1/unit/necipub/getSchoolList", Method.POST);
                var body = new
                {
                    descendant = true,
                    unitName = unitName
                };
                request.AddJsonBody(body);
                var resp = restClient.Post<ResponseResult<List<SchoolInfo>>>(request);
                if (resp.Data.Code != 0)
                {
                    message = resp.Data.Message;
                }
                else
                {
                    return resp.Data.Result;
                }
            }
            catch (Exception ex)
            {
                _auditingStoreService.SaveErrorAsync(ex, "获取学校列表", unitName ?? "", "");
                _log.Error(ex, $"{nameof(GetSchoolList)}");
            }

            return null;

        }
        /// <summary>
        /// 注册码检测
        /// </summary>
        /// <param name="unitId"></param>
        /// <param name="registrationCode"></param>
        public string RegistrationCodeCheck(string unitId,string registrationCode,ref string message)
        {
            try
            {
                RestRequest request = new RestRequest("/api/auth/api/v1/registration/necipub/registrationCodeCheck", Method.GET);
                request.AddParameter("unitId", unitId);
                request.AddParameter("registrationCode", registrationCode);
                request.AddParameter("getDate", DateTime.Now.ToTicks());
                var resp = restClient.Get<ResponseResult<string>>(request);
                if (resp.Data.Code != 0)
                {
                    message = resp.Data.Message;
                }else
                {
                    return resp.Data.Result;
                }
            }
            catch (Exception ex)
            {
                _auditingStoreService.SaveErrorAsync(ex, "注册码检测", $"{unitId},{registrationCode}", "");
                _log.Error(ex, $"{nameof(RegistrationCodeCheck)} {unitId},{registrationCode}");
            }

            return string.Empty;

        }

        /// <summary>
        /// 微信登陆
        /// </summary>
        /// <param name="oneCode"></param>
        /// <param name="subSystemId"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public Core.Model.UserInfo wxLogin(string oneCode, int subSystemId, ref string message)
        {
            try
            {
                RestRequest request = new RestRequest("api/auth/api/v1/weixin/wxLogin", Method.GET);

                request.AddParameter("oneCode", oneCode);
                request.AddParameter("subSystemId", subSystemId);
                request.AddParameter("getDate", DateTime.Now.ToTicks());

                var respn = restClient.Get<ResponseResult<Core.Model.UserInfo>>(request);

                if (respn.Data.Code != 0)
                {
                    message = respn.Data.Message;
                }
                else
                {
                    return respn.Data.Result;
                }

            }
            catch (Exception ex)
            {
                _auditingStoreService.SaveErrorAsync(ex, "微信登陆", $"{oneCode},{subSystemId}", "");
                _log.Error(ex, $"{nameof(wxLogin)} {oneCode} {subSystemId}");
            }

            return null;

        }

        /// <summary>
        /// 微信扫码
        /// </summary>
        /// <param name="code"></param>
        public string toWxPCLogin(string appid, string code,ref string message)
        {
            try
            {
                RestRequest request = new RestRequest("/api/auth/api/v1/weixin/toWxPadLogin", Method.POST);
                var bodu = new 
                {
                    appId = appid,
                    code = code,
                    date = DateTime.Now.ToTicks()
                };
                request.AddJsonBody(bodu);
                var respn = restClient.Post<ResponseResult<String>>(request);
                if(respn.Data.Code != 0)
                {
                    message = respn.Data.Message;
                }else
                {
                    return respn.Data.Result;
                }
            }
            catch (Exception ex)
            {
                _auditingStoreService.SaveErrorAsync(ex, "微信注册", $"{appid} {code}", "");
                _log.Error(ex, $"{nameof(toWxPCLogin)} {appid} {code}");
            }

            return null;
        }
        /// <summary>
        /// 退出登陆
        /// </summary>
        public string LogOutAccount()
        {
            try
            {
                RestRequest request = new RestRequest("/api/auth/api/v1/user/logout", Method.POST);
                var respn = restClient.Post<ResponseResult<string>>(request);
            }
            catch (Exception ex)
            {
                _auditingStoreService.SaveErrorAsync(ex, "退出登陆", "", "");
                _log.Error(ex, $"{nameof(LogOutAccount)}");
            }

            return null;
        }

        private static string _className = MethodBase.GetCurrentMethod().DeclaringType.Name;
    }
}
