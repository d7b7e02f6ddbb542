/*
 * Sends audit log records to a remote monitoring endpoint as JSON over the inherited restClient.
 * The overloads form a chain, and each step fills in more fields. SaveInfoAsync, SaveErrorAsync
 * and the description-first SaveAsync read the calling method from the stack and then call the
 * level-first SaveAsync. That overload adds the login user, the static SoftName and SoftVersion,
 * the MAC address and the current time. The twelve-argument SaveAsync then builds an AuditLogInfo,
 * and the AuditLogInfo overload posts it. When the post fails, the caller gets a result with Code
 * -1 instead of an exception.
 */
using RestSharp;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;

using EVDEVAN.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.Core.Model;
using WELDEDEX.TeacherSpace.Interface;
namespace WELDEDEX.TeacherSpace.Application
{
    /// <summary>
    /// restClient is inherited from RequestService; RestSharp resolves the relative request path
    /// below against that client's base address.
    /// </summary>
    public class AuditingStoreService :RequestService, IAuditingStoreService
    {
        /// <summary>
        /// Static, so one value is shared by every instance. The level-first SaveAsync sends it as
        /// softwareType, so changing it affects every later record.
        /// </summary>
        public static string SoftName { get; set; }="WELDEDEX.TeacherSpace";

        /// <summary>
        /// Also static and shared; the level-first overload sends it as softwareVersion.
        /// </summary>
        public static string SoftVersion { get; set; }=Common.HelperCommon.AppVersion.VERSION_CODE;

        /// <summary>
        /// Used only to record failures of the post itself.
        /// </summary>
        private ILog _log;
        public AuditingStoreService(ILog log)
        {
            this._log = log;
        }

        /// <summary>
        ///     异步保存审计日志,发送到监控系统中
        /// </summary>
        /// <param name="auditLogInfo"></param>
        /// <returns></returns>
        public async Task<ResponseResult<AuditLogInfo>> SaveAsync(AuditLogInfo auditLogInfo)
        {
            // Starts as an empty result so the catch block has an object to mark as failed when
            // the post throws before a reply arrives.
            ResponseResult<AuditLogInfo> retValue = new ResponseResult<AuditLogInfo>();
            try 
            {
                RestRequest request = new RestRequest("/api/course/api/v1/courseClient/necipub/addLog", Method.POST);
                request.AddJsonBody(auditLogInfo);
                // On success the server's deserialized reply replaces the placeholder. Its Code is
                // not checked here, so callers must inspect it.
                retValue = await restClient.PostAsync<ResponseResult<AuditLogInfo>>(request);
            }
            catch (Exception ex)
            {
                // Any exception from building or sending the request becomes Code -1 with the
                // exception message, and the method returns that result instead of rethrowing.
                retValue.Message = ex.Message;
                retValue.Code = -1;
                // auditLogInfo is interpolated through its ToString, so what the log shows depends
                // on how AuditLogInfo formats itself.
                _log.Error(ex,$"UploadLogInfo {auditLogInfo}");
            }
            return retValue;
        }

        /// <summary>
        ///     异步保存审计日志、发送到监控系统中
        /// </summary>
        /// <param name="userId">用户id，必填</param>
        /// <param name="logLevel">日志类型(Debug、Info、Warn、Error、Fatal)，必填</param>
        /// <param name="softType">软件类型: 讲台和备课，必填</param>
        /// <param name="softVersion">软件版本(数据类型:String),必填</param>
        /// <param name="module">功能模块，包括：登录、作业中心、答题、更新 等等，必填</param>
        /// <param name="className">类名（数据类型:String）</param>
        /// <param name="methodName">方法名（数据类型:String）</param>
        /// <param name="parmas">必要的参数快照（数据类型:String）</param>
        /// <param name="errorCode">错误码（数据类型:String）</param>
        /// <param name="description">日志描述信息（数据类型:String））,必填</param>
        /// <param name="stackInfo">含异常时，需传入,详情含有，异常类型、所在的文件、行号（数据类型:String））</param>
        /// <param name="errorTime">服务异常发生时间，格式为yyyy-MM-dd HH:mm:ss,必填</param>
        /// <returns></returns>
        public async Task<ResponseResult<AuditLogInfo>> SaveAsync(string userId, ELogLevel logLevel, string softType, string softVersion, string module, string className, string methodName, string parmas, string errorCode, string description, string stackInfo, string errorTime)
        {
            // Copies each argument into the matching field. logLevel becomes its enum name, e.g.
            // ELogLevel.Warn gives "Warn".
            AuditLogInfo auditLogInfo = new AuditLogInfo()
            {
                userId = userId,
                logLevel = logLevel.ToString(),
                softwareType = softType,
                softwareVersion = softVersion,
                module = module,
                className = className,
                methodName = methodName,
                parameter = parmas,
                errorCode = errorCode,
                description = description,
                stackInfo = stackInfo,
                errorTime = errorTime
            };
            return await SaveAsync(auditLogInfo);
        }

        /// <summary>
        ///     异步保存审计日志、发送到监控系统中
        /// </summary>
        /// <param name="logLevel">日志类型(Debug、Info、Warn、Error、Fatal)，必填</param>
        /// <param name="className">类名（数据类型:String）</param>
        /// <param name="methodName">方法名（数据类型:String）</param>
        /// <param name="parmas">必要的参数快照（数据类型:String）</param>
        /// <param name="errorCode">错误码（数据类型:String）</param>
        /// <param name="description">日志描述信息（数据类型:String））,必填</param>
        /// <param name="stackInfo">当日志级别为Error以上级别时，该字段必须填写。详情含有，异常类的Tostring（数据类型:String））</param>
        /// <returns></returns>
        public async Task<ResponseResult<AuditLogInfo>> SaveAsync(ELogLevel logLevel, string className, string methodName,
            string parmas, string errorCode, string description, string stackInfo)
        {
            // Null when no user is logged in; the record is still sent, with a null userId.
            var userId = DataManager.Instance.LoginUser?.ID;

            // Fills softType from SoftName, softVersion from SoftVersion and the module slot from
            // NetHelper.GetMacAddress(). errorTime is stamped with the current local time via
            // ToYMDHMS.
            return await SaveAsync(userId, logLevel, SoftName, SoftVersion, NetHelper.GetMacAddress(), className,methodName, parmas, errorCode, description, stackInfo, DateTime.Now.ToYMDHMS());
        }


        /// <summary>
        ///     异步保存审计日志、发送到监控系统中
        /// </summary>
        /// <param name="description">日志描述信息（数据类型:String））,必填</param>
        /// <param name="stackInfo">当日志级别为Error以上级别时，该字段必须填写。详情含有，异常类的Tostring（数据类型:String））</param>
        /// <param name="parmas">必要的参数快照（数据类型:String</param>
        /// <param name="errorCode">错误码（数据类型:String）</param>
        /// <returns></returns>
        public Task<ResponseResult<AuditLogInfo>> SaveAsync(string description, string stackInfo, string parmas, string errorCode, ELogLevel logLevel)
        {
            // Frame 0 is this method and frame 1 is the method that called it, so className and
            // methodName name the caller rather than the logging code.
            var stackTrace = new StackTrace(true);
            var stackFrame = stackTrace.GetFrame(1);
            var methodBase = stackFrame.GetMethod();

            // FullName includes the namespace as well as the type name.
            var className = methodBase.DeclaringType.FullName;
            var methodName = methodBase.Name;
            return SaveAsync(logLevel, className, methodName, parmas, errorCode, description, stackInfo);
        }

        /// <summary>
        ///     异步保存审计日志、发送到监控系统中
        /// </summary>
        /// <param name="description">日志描述信息（数据类型:String））,必填</param>
        /// <param name="parmas">必要的参数快照（数据类型:String</param>
        /// <param name="logLevel">日志类型(Debug、Info、Warn、Error、Fatal)，必填</param>
        /// <returns></returns>
        public Task<ResponseResult<AuditLogInfo>> SaveInfoAsync(string description, string parmas = "", ELogLevel logLevel = ELogLevel.Info)
        {
            // Passing true asks the stack trace for file and line data, which this overload sends
            // in stackInfo.
            var stackTrace = new StackTrace(true);
            var stackFrame = stackTrace.GetFrame(1);
            var methodBase = stackFrame.GetMethod();

            var className = methodBase.DeclaringType.FullName;
            var methodName = methodBase.Name;

            // When no symbol data is available, GetFileName returns null and GetFileLineNumber
            // returns 0, and those values are serialized as they are.
            string fileName = stackFrame.GetFileName();
            int lineNumber = stackFrame.GetFileLineNumber();

            // Produces JSON such as {"FileName":"Lesson.cs","LineNumber":42}. No exception text is
            // involved, and errorCode is always empty for this overload.
            var stackInfo = Newtonsoft.Json.JsonConvert.SerializeObject(new { FileName = fileName, LineNumber = lineNumber });
            var errorCode = "";
            return SaveAsync(logLevel, className, methodName, parmas, errorCode, description, stackInfo);
        }

        /// <summary>
        ///  异步保存错误信息
        /// </summary>
        /// <param name="ex">异常信息</param>
        /// <param name="description">描述信息，为空则使用异常消息体</param>
        /// <returns></returns>
        public Task<ResponseResult<AuditLogInfo>> SaveErrorAsync(Exception ex, string description = "", string parmas = "", string errorCode = "")
        {
            // No file information is requested here because the exception's own ToString supplies
            // the stack details.
            var stackTrace = new StackTrace();
            var stackFrame = stackTrace.GetFrame(1);
            var methodBase = stackFrame.GetMethod();

            var className = methodBase.DeclaringType.FullName;
            var methodName = methodBase.Name;
            // A null exception sends a null stackInfo. description is forwarded as given, so an
            // empty default stays empty, and the level is always Error.
            var stackInfo = ex != null ? ex.ToString() : null;
            return SaveAsync(ELogLevel.Error, className, methodName, parmas, errorCode, description, stackInfo);
        }
    }
}
