/*
 * Holds the relative path of the audit-log upload endpoint as a constant.
 */
namespace IxneRix.WeldedexApplication
{
    public class RequestUrl
    {
        /// <summary>
        /// 添加日志審計
        /// </summary>
        public const string ADDAUDITLOG = "/api/course/api/v1/courseClient/necipub/addLog";
    }
}
