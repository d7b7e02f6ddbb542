using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.Core.Model;
using System;
using System.Threading.Tasks;

namespace WELDEDEX.TeacherSpace.Application
{
    /// <summary>
    /// IAuditingStoreService
    /// </summary>
    public interface IAuditingStoreService
    {
        /// <summary>
        /// Saves this instance.
        /// </summary>
        /// <param name="auditLogInfo">The audit log information.</param>
        Task<ResponseResult<AuditLogInfo>> SaveAsync(AuditLogInfo auditLogInfo);

        /// <summary>
        /// Saves the asynchronous.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <param name="logLevel">The log level.</param>
        /// <param name="softType">The soft type.</param>
        /// <param name="softVersion">The soft version.</param>
        /// <param name="module">The module.</param>
        /// <param name="className">Name of the class.</param>
        /// <param name="methodName">Name of the method.</param>
        /// <param name="parmas">The parmas.</param>
        /// <param name="errorCode">The error code.</param>
        /// <param name="description">The description.</param>
        /// <param name="stackInfo">The stack information.</param>
        /// <param name="errorTime">The error time.</param>
        /// <returns></returns>
        Task<ResponseResult<AuditLogInfo>> SaveAsync(
              string userId
            , ELogLevel logLevel
            , string softType
            , string softVersion
            , string module
            , string className
            , string methodName
            , string parmas
            , string errorCode
            , string description
            , string stackInfo
            , string errorTime);

        /// <summary>
        /// 保存日志
        /// </summary>
        /// <param name="logLevel">The log level.</param>
        /// <param name="className">Name of the class.</param>
        /// <param name="methodName">Name of the method.</param>
        /// <param name="parmas">The parmas.</param>
        /// <param name="errorCode">The error code.</param>
        /// <param name="description">The description.</param>
        /// <param name="stackInfo">The stack information.</param>

        Task<ResponseResult<AuditLogInfo>> SaveAsync(
              ELogLevel logLevel
            , string className
            , string methodName
            , string parmas
            , string errorCode
            , string description
            , string stackInfo);

        /// <summary>
        /// 保存错误信息
        /// </summary>
        /// <param name="description">错误描述</param>
        /// <param name="stackInfo">错误堆栈信息</param>
        /// <param name="parmas">执行的参数</param>
        /// <param name="errorCode">错误代码</param>
        /// <param name="logLevel">日志级别(Info,Warn,Error)</param>
        Task<ResponseResult<AuditLogInfo>> SaveAsync(
              string description
            , string stackInfo
            , string parmas
            , string errorCode
            , ELogLevel logLevel);

        /// <summary>
        /// 保存信息日志
        /// </summary>
        /// <param name="description">概述信息</param>
        /// <param name="parmas">参数列表</param>
        /// <param name="logLevel">日志级别(Info,Warn,Error)</param>
        Task<ResponseResult<AuditLogInfo>> SaveInfoAsync(
            string description,
            string parmas = "",
            ELogLevel logLevel = ELogLevel.Info);

        /// <summary>
        /// 保存错误日志
        /// </summary>
        /// <param name="ex">异常日志</param>
        /// <param name="description">概述信息</param>
        /// <param name="parmas">参数列表</param>
        /// <param name="errorCode">错误代码</param>
        Task<ResponseResult<AuditLogInfo>> SaveErrorAsync(
            Exception ex,
            string description = "",
            string parmas = "",
            string errorCode = "");
    }


}
