/*
 * Builds service endpoint URLs by appending fixed API paths to one shared base address, which the
 * static constructor reads from the "webAddress" app setting.
 */
using System;
using System.Configuration;

namespace IxneRix.constant
{
    /// <summary>
    /// 应用的接口
    /// </summary>
   public class AppService
    {
       /// <summary>
       /// Public and writable, so assigning it later changes every URL built afterwards.
       /// </summary>
       public static string BaseAddress = string.Empty;

        static AppService()
        {
            try
            {
                // The null-coalescing fallback covers a missing key, and the catch covers a
                // configuration read that throws.
                BaseAddress = ConfigurationManager.AppSettings["webAddress"] ?? "http://school.example/";
            }
            catch (Exception e)
            {
                BaseAddress = "http://school.example/";
            }
        }
       /// <summary>
       /// 获取更新的url
       /// </summary>
       /// <returns></returns>
       public static string GetUpdateUrl()
       {
           return AppService.BaseAddress + "/api/conf/api/v1/appVersion/necipub/getAppVersion";
       }
       /// <summary>
       /// 更新登陆时间
       /// </summary>
       /// <returns></returns>
       public static string GetUpdateLoginTime()
       {
           return AppService.BaseAddress + "/api/partner/api/v1/resource/user/updateLoginTime";
       }

       /// <summary>
       /// Like the other URL methods, this reads BaseAddress on every call.
       /// </summary>
       public static string AddBookStatusUrl()
       {
           return AppService.BaseAddress + "/api/course/api/v1/courseUserBook/necipub/addUserBookStatus";
       }
    }
}
