/*
 * Builds audit log records and posts them as JSON to the addLog path under AppService.BaseAddress
 * on a background task. The two string overloads read the calling method's stack frame to get its
 * class and method name, plus its file and line, or the exception text. They add the user id,
 * version, app name and MAC address and pass the record to the AuditLogInfo overload. That
 * overload does the sending. Upload failures are written to App.Logger and never reach the caller.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using NLog;
using Newtonsoft.Json;
using IxneRix.Common;
using IxneRix.WeldedexModel;
using IxneRix.utils;
using IxneRix.constant;

namespace IxneRix.WeldedexApplication
{
    public class AuditingStoreService : IAuditingStoreService
    {
        /// <summary>
        /// 客户端名称
        /// </summary>
        private const string AppName = "WELDEDEX.WelvaLioReader";
        /// <summary>
        /// Returns at once, because the post runs inside a Task.Factory task. callback runs only if
        /// PostJson does not throw. Any exception is logged together with the record and swallowed.
        /// </summary>
        public void SaveAsync(AuditLogInfo auditLogInfo, Action callback = null)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string reqDataJson = HttpHelper0.PostJson(AppService.BaseAddress + "api/course/api/v1/courseClient/necipub/addLog", auditLogInfo.ToJson());
                    callback?.Invoke();
                }
                catch (Exception ex)
                {
                    App.Logger.Error(ex, string.Format("UploadLogInfo {0}", auditLogInfo));
                }
            });
        }

        public void SaveAsync(string description,string parmas, ELogLevel logLevel = ELogLevel.Info)
        {
            // Frame 1 is the code that called this overload, so the class and method names
            // describe the requester. File and line come from debug symbols, and without a .pdb
            // the file is null and the line is 0.
            StackFrame stackFrame = new StackTrace(true).GetFrame(1);
            MethodBase methodBase = stackFrame.GetMethod();
            string className = methodBase.DeclaringType.FullName;
            string methodName = methodBase.Name;
            string filename = stackFrame.GetFileName();
            int lineNumber = stackFrame.GetFileLineNumber();

            var stackInfo = new
            {
                fileName = filename,
                lineNumber = lineNumber,
            };
            string stackJosn = JsonConvert.SerializeObject(stackInfo);

            // module holds the MAC address, and errorCode stays empty for these informational
            // entries.
            AuditLogInfo auditLogInfo = new AuditLogInfo
            {
                userId = AppConstants.USER_ID_WELDEDEX,
                logLevel = logLevel.ToString(),
                softwareType = AppName,
                softwareVersion = AppConstants.VERSION,
                module = WindowUtils.GetMacAddress(),
                className = className,
                methodName = methodName,
                parameter = parmas,
                errorCode = "",
                description = description,
                stackInfo = stackJosn,
                errorTime = DateTime.Now.ToYMDHMS()
            };
            // Uses no callback, so the caller gets no sign that the post finished or failed.
            SaveAsync(auditLogInfo);
        }

        /// <summary>
        /// Always logs at Error level. The arguments come in the order parmas then description, the
        /// reverse of the other string overload.
        /// </summary>
        public void SaveAsync(string parmas,string description, Exception ex, string errorCode = "")
        {
            StackFrame stackFrame = new StackTrace(true).GetFrame(1);
            MethodBase methodBase = stackFrame.GetMethod();
            string className = methodBase.DeclaringType.FullName;
            string methodName = methodBase.Name;
            string filename = stackFrame.GetFileName();
            int lineNumber = stackFrame.GetFileLineNumber();
            
            // With an exception, its full ToString text goes into stackInfo in place of the
            // file/line JSON. Only a null ex falls back to the caller's file and line.
            string stackJosn = ex?.ToString();
            if (ex == null)
            {
                var stackInfo = new
                {
                    fileName = filename,
                    lineNumber = lineNumber,
                };
                stackJosn = JsonConvert.SerializeObject(stackInfo);
            }
            string macAddress = WindowUtils.GetMacAddress();
            AuditLogInfo auditLogInfo = new AuditLogInfo
            {
                userId = AppConstants.USER_ID_WELDEDEX,
                logLevel = ELogLevel.Error.ToString(),
                softwareType = AppName,
                softwareVersion = AppConstants.VERSION,
                module = macAddress,
                className = className,
                methodName = methodName,
                parameter = parmas,
                errorCode = errorCode,
                description = description,
                stackInfo = stackJosn,
                errorTime = DateTime.Now.ToYMDHMS()
            };

            SaveAsync(auditLogInfo);
        }
    }
}
