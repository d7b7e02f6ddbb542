/*
 * Holds one error or audit log entry. The constructor pre-fills the error time, the fixed software
 * name and the application version, so callers only add the user, location and error details.
 */
using System;
using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.Common.HelperCommon;

namespace WELDEDEX.TeacherSpace.Core.Model
{
    public class AuditLogInfo
    {
        public AuditLogInfo()
        {
            // Stamped from the local clock when the object is built, not when it is sent, so an
            // entry created early and sent later keeps its creation time.
            errorTime = DateTimeExtension.ToYMDHMS(DateTime.Now);
            softwareType = "WELDEDEX.TeacherSpace";
            softwareVersion = AppVersion.VERSION_CODE;
        }
        public string id { get; set; }

        public string userId { get; set; }

        public string logLevel { get; set; }

        public string softwareType { get; set; }

        public string softwareVersion { get; set; }

        public string module { get; set; }

        public string className { get; set; }

        public string methodName { get; set; }

        public string parameter { get; set; }

        public string errorCode { get; set; }

        public string description { get; set; }

        public string stackInfo { get; set; }

        public string errorTime { get; set; }
    }
}
