/*
 * Fetches the user's personal center data, home page data and point counts from the server. Each
 * method posts an empty request and treats a nonzero Code as failure. On any failure it sends an
 * error audit record through IAuditingStoreService, writes the local log and returns null, so
 * callers must check for null rather than catch exceptions.
 */
using RestSharp;
using System;
using System.Threading.Tasks;
using EVDEVAN.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.Core.Model;
using WELDEDEX.TeacherSpace.Interface;

namespace WELDEDEX.TeacherSpace.Application.UserInfoData
{
    public class UserInfoService : RequestService, IUserInfoService
    {
        private ILog _log;
        /// <summary>
        /// Used only on failure paths, to report errors to the monitoring endpoint.
        /// </summary>
        private IAuditingStoreService _auditingStoreService;

        public UserInfoService(ILog log, IAuditingStoreService auditingStoreService)
        {
            _log = log;
            _auditingStoreService = auditingStoreService;
        }

        public async Task<PersonalCenterInfo> GetPersonalCenter()
        {
            try
            {
                var request = new RestRequest("/api/course/api/v1/personalCenter/getPersonalCenter", Method.POST);
                // ConfigureAwait(false) means the rest of the method may continue on a thread-pool
                // thread instead of the caller's synchronization context.
                var responseResult = await restClient.PostAsync<ResponseResult<PersonalCenterInfo>>(request).ConfigureAwait(false);
                // A nonzero Code is thrown as an exception carrying the server message, so it
                // reaches the same catch and audit path as a network error.
                if (responseResult.Code != 0)
                {
                    throw new Exception(responseResult.Message);
                }

                return responseResult.Result;
            }
            catch (Exception ex)
            {
                // Awaited, so the method returns null only after the audit post has finished. The
                // audit service reports its own post failures in its result rather than throwing.
                await _auditingStoreService.SaveErrorAsync(ex, "获取用户中心信息");
                _log.Error(ex, "GetPersonalCenterInfo");
            }
            // Null is the only failure signal callers receive.
            return null;
        }


        public async Task<IndexInfo> Index()
        {
            try
            {
                var request = new RestRequest("/api/auth/api/v1/user/index", Method.POST);
                var responseResult = await restClient.PostAsync<ResponseResult<IndexInfo>>(request).ConfigureAwait(false);
                if (responseResult.Code != 0)
                {
                    throw new Exception(responseResult.Message);
                }

                return responseResult.Result;
            }
            catch (Exception ex)
            {
                await _auditingStoreService.SaveErrorAsync(ex, "获取首页相关的信息");
                _log.Error(ex, "GetIndexInfo");
            }
            return null;
        }

        public async Task<PointNum> GetPointNum()
        {
            try
            {
                var request = new RestRequest("/api/auth/api/v1/authPoint/getPointNum", Method.POST);
                var responseResult = await restClient.PostAsync<ResponseResult<PointNum>>(request).ConfigureAwait(false);
                if (responseResult.Code != 0)
                {
                    throw new Exception(responseResult.Message);
                }

                return responseResult.Result;
            }
            catch (Exception ex)
            {
                await _auditingStoreService.SaveErrorAsync(ex, "获取用户的云币与钻石信息");
                _log.Error(ex, "GetPointNum");
            }
            return null;
        }
    }
}
