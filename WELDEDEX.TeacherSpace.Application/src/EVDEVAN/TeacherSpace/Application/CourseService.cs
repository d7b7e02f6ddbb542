/*
 * Wraps course, textbook and resource endpoints of a remote API as synchronous calls on the
 * restClient inherited from RequestService. Each method builds a RestRequest, either as GET query
 * parameters or as a POST body, and reads the ResponseResult envelope, whose Code must equal
 * ResultCodeEnum.SUCCESS for the call to count as a success. No exception leaves these methods.
 * Most failures are sent to the auditing store and the log, and the method then returns null,
 * string.Empty or a ResponseResult the caller must inspect. The methods share only the client, the
 * logger, the auditing store and the cache, and none needs another to be called first.
 */
using WELDEDEX.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.Application.RequestData;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Runtime.Caching;
using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.Core;
using WELDEDEX.TeacherSpace.Core.Model;
using WELDEDEX.TeacherSpace.Interface;

namespace EVDEVAN.TeacherSpace.Application
{
    /// <summary>
    /// Callers reach this through ICourseService; the injected logger and auditing store are used
    /// only on the error paths.
    /// </summary>
    public class CourseService : RequestService, ICourseService
    {
        #region 课程缓存

        private MemoryCache courseCache;
        private const string COURSE_CACHE = "COURSE_CACHE";
        private const string COURSE_DETAIL_CACHE = "COURSE_DETAIL_CACHE";

        #endregion

        private ILog _log;
        private IAuditingStoreService _auditingStoreService;
        /// <summary>
        /// Each instance builds its own named MemoryCache, so two CourseService objects never see
        /// each other's entries.
        /// </summary>
        public CourseService(ILog log, IAuditingStoreService auditingStoreService)
        {
            this._log = log;
            this._auditingStoreService = auditingStoreService;
            courseCache = new MemoryCache("CourseService");
        }

        public Course GetCourseById(string id)
        {
            try
            {
                var key = COURSE_CACHE + id;
                _ = courseCache.Get(key) as Course;

                // The path is relative to the base URL configured on restClient; with no Method
                // given, RestRequest defaults to GET.
                RestRequest request = new RestRequest("/api/course/api/v1/course/getCourseById");        //指定请求的web方法名称
                request.AddParameter("id", id);
                // getDate carries the current time converted by ToTicks, sent next to the id on
                // every call.
                request.AddParameter("getDate", DateTime.Now.ToTicks());
                // If the body cannot be read, Data is null and the Code check below throws a
                // NullReferenceException; the catch handles it like any other failure, so the
                // method returns null.
                IRestResponse<ResponseResult<Course>> response = restClient.Get<ResponseResult<Course>>(request);
                if (response.Data.Code != (int)ResultCodeEnum.SUCCESS)
                {
                    // A non-success envelope is turned into an exception whose message is the
                    // whole envelope as JSON, so the audit and log entries keep the server's code
                    // and text.
                    throw new Exception(response.Data.ToJson());
                }
                return response.Data.Result;
            }
            catch (Exception ex)
            {
                // SaveErrorAsync is not awaited, so logging and the null return go ahead without
                // waiting for the audit save; a null id is recorded as an empty string.
                _auditingStoreService.SaveErrorAsync(ex, "根据课程ID获取课程", id ?? "", "");
                _log.Error(ex, "GetCourseById");
            }
            return null;
        }

        public List<CourseDetail> GetCourseDetailById(string id)
        {
            try
            {
                var key = COURSE_DETAIL_CACHE + id;
                _ = courseCache.Get(key) as List<CourseDetail>;

                // Unlike GetCourseById this is a POST with a JSON body, and type is sent as the
                // string "0" rather than a number.
                RestRequest request = new RestRequest("/api/course/api/v1/courseRelateResource/getListByCourseId",   //指定请求的web方法名称
                    Method.POST);
                var parames = new
                {
                    courseId = id,
                    type = "0"
                };
                request.AddJsonBody(parames);
                IRestResponse<ResponseResult<List<CourseDetail>>> response = restClient.Post<ResponseResult<List<CourseDetail>>>(request);
                if (response.Data.Code != (int)ResultCodeEnum.SUCCESS)
                {
                    throw new Exception(response.Data.ToJson());
                }
                // On success the caller gets the list itself; any failure, including an empty
                // response body, yields null.
                return response.Data.Result;
            }
            catch (Exception ex)
            {
                _auditingStoreService.SaveErrorAsync(ex, "获取课程详情", id ?? "", "");
                _log.Error(ex, "GetCourseDetailById");
            }
            return null;
        }

        /// <summary>
        /// Unlike its neighbours, this returns the whole envelope and treats a non-success Code as
        /// a normal result for the caller to check.
        /// </summary>
        public ResponseResult<List<CourseDetail>> GetListFileIdByCourseId(string id)
        {
            ResponseResult<List<CourseDetail>> responseResult = null;
            try
            {
                RestRequest request = new RestRequest("/api/course/api/v1/courseRelateResource/getListFileIdByCourseId",   //指定请求的web方法名称
                    Method.POST);
                var parames = new
                {
                    courseId = id,
                    type = "0"
                };
                request.AddJsonBody(parames);
                IRestResponse<ResponseResult<List<CourseDetail>>> response = restClient.Post<ResponseResult<List<CourseDetail>>>(request);
                // Only a missing body counts as a failure here, and it is only logged, not sent to
                // the auditing store; the method then returns null.
                if (response.Data == null)
                {
                    throw new Exception("获取课程详情出错 " + id);
                }
                responseResult = response.Data;
            }
            catch (Exception ex)
            {
                _log.Error(ex, "GetListFileIdByCourseId");
            }
            return responseResult;
        }

        public User GetCourseUser(string userID)
        {
            try
            {
                // Looks up user settings by the userId query parameter and unwraps Result only on
                // a SUCCESS code.
                RestRequest request = new RestRequest("/api/course/api/v1/courseOfflineRecord/getCourseUserConfig");        //指定请求的web方法名称
                request.AddParameter("userId", userID);
                IRestResponse<ResponseResult<User>> response = restClient.Get<ResponseResult<User>>(request);
                if (response.Data.Code != (int)ResultCodeEnum.SUCCESS)
                {
                    throw new Exception(response.Data.ToJson());
                }
                return response.Data.Result;
            }
            catch (Exception ex)
            {
                _auditingStoreService.SaveErrorAsync(ex, "获取用户信息", userID ?? "", "");
                // The user id is added to the log tag so failures for different users can be told
                // apart.
                _log.Error(ex, "GetCourseUser " + userID);
            }
            return null;
        }

        /// <summary>
        /// 获取资源下载链接
        /// </summary>
        /// <param name="resIds"></param>
        /// <returns></returns>
        public ResourceDownloadItems GetResourceDownloadAddress(List<string> resIds)
        {
            try
            {
                // The ids are posted as one JSON object whose ids field holds the list, for
                // example {"ids":["a","b"]} for two ids.
                RestRequest request = new RestRequest("/api/course/api/v1/courseResourceDownload/download", Method.POST);
                var parames = new
                {
                    ids = resIds,                
                };
                request.AddJsonBody(parames);
                IRestResponse<ResponseResult<ResourceDownloadItems>> response = restClient.Post<ResponseResult<ResourceDownloadItems>>(request);
                if (response.Data.Code != (int)ResultCodeEnum.SUCCESS)
                {
                    throw new Exception(response.Data.ToJson());
                }
                return response.Data.Result;
            }
            catch (Exception ex)
            {
                // The id list is serialized to JSON for the audit record; a null list is recorded
                // as an empty string.
                _auditingStoreService.SaveErrorAsync(ex, "获取资源下载地址", resIds?.ToJson() ?? "", "");
                _log.Error(ex, "GetCourseDetailById");
            }
            return null;
        }
        /// <summary>
        /// Sends both the id and the resource id as query parameters and returns the server's
        /// string payload.
        /// </summary>
        public string GetExamTest(string id,string resId)
        {
            try
            {
                RestRequest request = new RestRequest("/api/course/api/v1/courseExam/necipub/info");
                request.AddParameter("id", id);
                request.AddParameter("resourceId", resId);
                request.AddParameter("getDate", DateTime.Now.ToTicks());
                IRestResponse<ResponseResult<string>> response = restClient.Get<ResponseResult<string>>(request);
                if (response.Data.Code != (int)ResultCodeEnum.SUCCESS)
                {
                    throw new Exception(response.Data.ToJson());
                }
                return response.Data.Result;
            }
            catch (Exception ex)
            {
                _auditingStoreService.SaveErrorAsync(ex, "获取试卷", id+","+resId, "");
                _log.Error(ex, "GetExamTest " + id + "," + resId);
            }
            // Failure returns string.Empty instead of null, so callers testing only for null will
            // treat a failed call as an empty result.
            return string.Empty;
        }

        /// <summary>
        /// 作业下载获取作业
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public Homework GetHomeWork(string courseId, string userId, int pNum = 1, int pSize = 10)
        {
            try
            {
                RestRequest request = new RestRequest("/api/course/api/v1/courseHomework/getHomeworkList", Method.POST);
                var parames = new
                {
                    courseId = courseId,
                    userId = userId,
                    pageNum = pNum,
                    pageSize = pSize,
                };
                request.AddJsonBody(parames);
                IRestResponse<ResponseResult<Homework>> response = restClient.Post<ResponseResult<Homework>>(request);
                if (response.Data.Code != (int)ResultCodeEnum.SUCCESS)
                {
                    throw new Exception(response.Data.ToJson());
                }
                return response.Data.Result;
            }
            catch (Exception ex)
            {
                // The audit context is built as " courseId,userId", for example " c1,u9", keeping
                // the leading space from the format string.
                _auditingStoreService.SaveErrorAsync(ex, "获取家庭作业", string.Format(" {0},{1}", courseId, userId), "");
                _log.Error(ex, "GetHomeWork " + courseId + "," + userId);
            }
            return null;
        }

        /// <summary>
        /// 通过资源ID获取活动信息
        /// </summary>
        /// <param name="resId"></param>
        /// <returns></returns>
        public ActiveInfo GetActiveInfo(string resId)
        {
            try
            {
                // The activity is found by resource id alone; the current time goes along as
                // getDate like the other GETs here.
                RestRequest request = new RestRequest("/api/course/api/v1/courseCorrectHomework/getActivityInfoByResourceId");
                request.AddParameter("resourceId", resId);
                request.AddParameter("getDate", DateTime.Now.ToTicks());
                IRestResponse<ResponseResult<ActiveInfo>> response = restClient.Get<ResponseResult<ActiveInfo>>(request);
                if (response.Data.Code != (int)ResultCodeEnum.SUCCESS)
                {
                    throw new Exception(response.Data.ToJson());
                }
                return response.Data.Result;
            }
            catch (Exception ex)
            {
                _auditingStoreService.SaveErrorAsync(ex, "获取活动", resId ?? "", "");
                _log.Error(ex, "GetActiveInfo " + resId);
            }
            return null;
        }

        /// <summary>
        /// 添加导出记录
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        public CourseExportRecord AddExportRecord(CourseExportRecord record)
        {
            try
            {
                RestRequest request = new RestRequest("/api/course/api/v1/courseOfflineRecord/saveOfflineExportRecord", Method.POST);
                // The caller's record object is serialized directly as the JSON body, and the
                // server's saved copy is returned.
                request.AddJsonBody(record);
                IRestResponse<ResponseResult<CourseExportRecord>> response = restClient.Post<ResponseResult<CourseExportRecord>>(request);
                if (response.Data.Code != (int)ResultCodeEnum.SUCCESS)
                {
                    throw new Exception(response.Data.ToJson());
                }
                return response.Data.Result;
            }
            catch (Exception ex)
            {
                // A null record is audited as an empty string instead of throwing inside the
                // catch.
                _auditingStoreService.SaveErrorAsync(ex, "添加导出记录", record?.ToJson() ?? "", "");
                _log.Error(ex, "CourseExportRecord " + record?.ToJson());
            }
            return null;
        }
        /// <summary>
        /// 添加课程打开记录
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        public CourseOpenRecord AddOpenRecord(CourseOpenRecord record)
        {
            try
            {
                RestRequest request = new RestRequest("/api/course/api/v1/courseOfflineRecord/saveOfflineOpenRecord", Method.POST);
                request.AddJsonBody(record);
                IRestResponse<ResponseResult<CourseOpenRecord>> response = restClient.Post<ResponseResult<CourseOpenRecord>>(request);
                // Unlike AddExportRecord, a missing body is not treated as an error: nothing is
                // thrown, audited or logged, and the method returns null.
                if (response.Data!=null)
                {
                    if (response.Data.Code != (int)ResultCodeEnum.SUCCESS)
                    {
                        throw new Exception(response.Data.ToJson());
                    }
                    return response.Data.Result;
                }
            }
            catch (Exception ex)
            {
                _auditingStoreService.SaveErrorAsync(ex, "添加课程打开记录", " " + record?.ToJson(), "");
                _log.Error(ex, "CourseOpenRecord " + record?.ToJson());
            }
            return null;
        }

        public List<BookCatalog> GetBookCatalog(string bookId)
        {
            try
            {
                // This endpoint is under the conf API rather than the course API, and it is keyed
                // by book id.
                RestRequest request = new RestRequest("/api/conf/api/v1/book/getBookCatalog");
                request.AddParameter("bookId", bookId);
                request.AddParameter("getDate", DateTime.Now.ToTicks());
                IRestResponse<ResponseResult<List<BookCatalog>>> response = restClient.Get<ResponseResult<List<BookCatalog>>>(request);
                if (response.Data.Code != (int)ResultCodeEnum.SUCCESS)
                {
                    throw new Exception(response.Data.ToJson());
                }
                return response.Data.Result;
            }
            catch (Exception ex)
            {
                _auditingStoreService.SaveErrorAsync(ex, "获取教材的类别", " " + bookId, "");
                _log.Error(ex, "GetBookCatalog " + bookId);
            }
            return null;
        }

        public List<BookInfo> GetBookInfo()
        {
            try
            {
                RestRequest request = new RestRequest("/api/conf/api/v1/bookFavorite/getMyFavoriteBookList", Method.POST);
                // An empty anonymous object is posted, so the body is {}; the server decides which
                // favourites to return.
                var parames = new { };
                request.AddJsonBody(parames);
                IRestResponse<ResponseResult<List<BookInfo>>> response = restClient.Post<ResponseResult<List<BookInfo >>>(request);
                if (response.Data.Code != (int)ResultCodeEnum.SUCCESS)
                {
                    throw new Exception(response.Data.ToJson());
                }
                return response.Data.Result;
            }
            catch (Exception ex)
            {
                _auditingStoreService.SaveErrorAsync(ex, "获取教材信息", "", "");
                _log.Error(ex, "GetBookInfo");
            }
            return null;
        }

        public OpenTextBookInfo GetOpenTextbookByEBookId(string eBookId) {
            try
            {
                // Fetches the textbook file information by e-book id through a GET request.
                RestRequest request = new RestRequest("api/conf/api/v1/book/necipub/getFile");
                request.AddParameter("id", eBookId);
                request.AddParameter("getDate", DateTime.Now.ToTicks());
                IRestResponse<ResponseResult<OpenTextBookInfo>> response = restClient.Get<ResponseResult<OpenTextBookInfo>>(request);
                if (response.Data.Code != (int)ResultCodeEnum.SUCCESS)
                {
                    throw new Exception(response.Data.ToJson());
                }
                return response.Data.Result;
            }
            catch (Exception ex)
            {
                _auditingStoreService.SaveErrorAsync(ex, "从教材Id获取教材信息", eBookId ?? "", "");
                _log.Error(ex, "GetOpenTextbookByEBookId");
            }
            return null;
        }

        public ResponseResult<ResourceItem> UploadCourseResource(UploadResourceDto data)
        {
            // result starts as an empty envelope, but it is replaced by response.Data before the
            // check below, so it is returned only if an exception is thrown before that
            // assignment.
            ResponseResult<ResourceItem> result = new ResponseResult<ResourceItem>();

            try
            {
                RestRequest request = new RestRequest("/api/course/api/v1/courseResource/uploadcCourseResource", Method.POST);
                // AddObject sends data's public properties as separate request parameters, not as
                // the JSON body the other POSTs in this class use.
                request.AddObject(data);
                var response = restClient.Post<ResponseResult<ResourceItem>>(request);

                // The server envelope is kept before the Code check, so a non-success reply still
                // reaches the caller with its code and message intact.
                result = response.Data;

                // If Data is null, result has already become null and this access throws; the
                // catch logs it and the method returns null.
                if (response.Data.Code != (int)ResultCodeEnum.SUCCESS)
                {
                    // Only the server's Message is used for the exception text here, not the whole
                    // envelope.
                    throw new Exception(response.Data.Message);
                }

            }
            catch (Exception ex)
            {
                _auditingStoreService.SaveErrorAsync(ex, "更新课程资源", " " + data?.ToJson(), "");
                _log.Error(ex, "CourseOpenRecord " + data?.ToJson());
            }
            return result;
        }

        /// <summary>
        /// 添加替换资源
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns> 
        public ResponseResult<string> ReplaceResource(ReplaceResourceDto data)
        {
            // The result handling below means three outcomes: the server envelope for success or
            // failure codes, null for a missing body, and the starting empty envelope only when an
            // exception is thrown before the assignment.
            ResponseResult<string> result = new ResponseResult<string>();

            try
            {
                RestRequest request = new RestRequest("/api/course/api/v1/courseRelateResource/replaceResource", Method.POST);
                request.AddJsonBody(data);
                var response = restClient.Post<ResponseResult<string>>(request);

                // Because result is set before the check, a failing Code is still audited and
                // logged, and the server's envelope is returned afterwards.
                result = response.Data;

                // A missing body skips the check with no exception and no log, and the method
                // returns null.
                if (response.Data != null)
                {
                    if (response.Data.Code != (int)ResultCodeEnum.SUCCESS)
                    {
                        throw new Exception(response.Data.ToJson());
                    }
                }


            }
            catch (Exception ex)
            {
                _auditingStoreService.SaveErrorAsync(ex, "替换资源", " " + data?.ToJson(), "");
                _log.Error(ex, "ReplaceResource " + data?.ToJson());
            }
            return result;
        }


        /// <summary>
        /// 添加替换资源
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns> 
        public ResponseResult<ResourceItem> ReplaceCourseResource(ReplaceCourseResourceDto data)
        {
            ResponseResult<ResourceItem> result = new ResponseResult<ResourceItem>();

            try
            {
                // Posts the DTO as JSON; the result is handled as in UploadCourseResource, so a
                // null body ends up returned as null after logging.
                RestRequest request = new RestRequest("api/course/api/v1/courseRelateResource/replaceCourseResource", Method.POST);
                request.AddJsonBody(data);
                var response = restClient.Post<ResponseResult<ResourceItem>>(request);

                result = response.Data;

                if (response.Data.Code != (int)ResultCodeEnum.SUCCESS)
                {
                    throw new Exception(response.Data.Message);
                }

            }
            catch (Exception ex)
            {
                _auditingStoreService.SaveErrorAsync(ex, "更新课程资源", " " + data?.ToJson(), "");
                _log.Error(ex, "CourseOpenRecord " + data?.ToJson());
            }
            return result;
        }


        /// <summary>
        /// 添加替换资源
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns> 
        public ResponseResult<string> ReplaceResourceMessage(ReplaceResourceMsgDto data)
        {
            ResponseResult<string> result = new ResponseResult<string>();

            try
            {
                RestRequest request = new RestRequest("/api/course/api/v1/courseRelateResource/replaceResourceMessage", Method.POST);
                request.AddJsonBody(data);
                var response = restClient.Post<ResponseResult<string>>(request);

                // Same pattern as ReplaceResource: the envelope is returned whether Code is a
                // success or not, and a missing body gives null without any audit entry.
                result = response.Data;

                if (response.Data != null)
                {
                    if (response.Data.Code != (int)ResultCodeEnum.SUCCESS)
                    {
                        throw new Exception(response.Data.ToJson());
                    }
                }


            }
            catch (Exception ex)
            {
                _auditingStoreService.SaveErrorAsync(ex, "替换资源消息", " " + data?.ToJson(), "");
                _log.Error(ex, "ReplaceResource " + data?.ToJson());
            }
            return result;
        }

        /// <summary>
        /// 获取重名资源
        /// </summary>
        /// <returns></returns>
        public ResponseResult<RecommentResourceResponse> GetRecommentResourceName(RecommentResourceNameDto data)
        {
            // The Code check and null handling match ReplaceResource, so callers must check both
            // for null and for Code.
            ResponseResult<RecommentResourceResponse> result = new ResponseResult<RecommentResourceResponse>();
            try
            {
                RestRequest request = new RestRequest("/api/course/api/v1/courseResource/getRecommentResourceName", Method.POST);
                request.AddJsonBody(data);
                var response = restClient.Post<ResponseResult<RecommentResourceResponse>>(request);
                result = response.Data;
                if (response.Data != null)
                {
                    if (response.Data.Code != (int)ResultCodeEnum.SUCCESS)
                    {
                        throw new Exception(response.Data.ToJson());
                    }
                }
            }
            catch (Exception ex)
            {
                _auditingStoreService.SaveErrorAsync(ex, "获取重名资源", " " + data?.ToJson(), "");
                _log.Error(ex, "ReplaceResource " + data?.ToJson());
            }
            return result;
        }

        /// <summary>
        /// 开始上课
        /// </summary>
        /// <param name="courseId"></param>
        /// <returns></returns>
        public ResponseResult<bool> StartCourse(string courseId)
        {
            ResponseResult<bool> result = new ResponseResult<bool>();

            try
            {
                RestRequest request = new RestRequest("api/course/api/v1/course/startCourse");        //指定请求的web方法名称
                request.AddParameter("courseId", courseId);
                request.AddParameter("getDate", DateTime.Now.ToTicks());
                IRestResponse<ResponseResult<bool>> response = restClient.Get<ResponseResult<bool>>(request);
                // The server envelope is adopted before the check, so on a failing Code the catch
                // below marks that same server object.
                if (response.Data != null)
                {
                    result = response.Data;
                }
                // A missing body and a non-success Code both go to the catch; the null-conditional
                // keeps the exception message null rather than throwing a second time.
                if (response.Data == null || response.Data.Code != (int)ResultCodeEnum.SUCCESS)
                {
                    throw new Exception(response.Data?.ToJson());
                }
                return result;
            }
            catch (Exception ex)
            {
                _auditingStoreService.SaveErrorAsync(ex, "开始上课失败", courseId ?? "", "");
                _log.Error(ex, "StartCourse");
                // SetError is called with an empty string on whichever envelope result holds at
                // this point.
                result.SetError("");
            }
            return result;
        }

        /// <summary>
        /// 结束上课
        /// </summary>
        /// <param name="courseId"></param>
        /// <returns></returns>
        public ResponseResult<bool> EndCourse(string courseId,string classId)
        {
            ResponseResult<bool> result = new ResponseResult<bool>();

            try
            {
                RestRequest request = new RestRequest("/api/course/api/v1/course/endCourse");        //指定请求的web方法名称
                request.AddParameter("courseId", courseId);
                // schoolClassId is sent only when classId passes IsNotNullOrEmpty, so the same
                // endpoint serves calls with or without a class.
                if (classId.IsNotNullOrEmpty())
                {
                    request.AddParameter("schoolClassId", classId);
                }
                request.AddParameter("getDate", DateTime.Now.ToTicks());
                IRestResponse<ResponseResult<bool>> response = restClient.Get<ResponseResult<bool>>(request);
                if (response.Data != null)
                {
                    result = response.Data;
                }
                // Unlike StartCourse, success falls through to the return below instead of
                // returning inside the try; the outcome is the same.
                if (response.Data == null || response.Data.Code != (int)ResultCodeEnum.SUCCESS)
                {
                    throw new Exception(response.Data?.ToJson());
                }
            }
            catch (Exception ex)
            {
                _auditingStoreService.SaveErrorAsync(ex, "结束上课失败", courseId ?? "", "");
                _log.Error(ex, "EndCourse");
                result.SetError( "");
            }
            return result;
        }
    }
}
