/*
 * Records one export of a course, with the export time and the ids and addresses of the PC and the
 * mobile device involved; each new record gets its own id at construction.
 */
using System;

namespace WELDEDEX.TeacherSpace.Core.Model
{
    public class CourseExportRecord
    {
        public CourseExportRecord()
        {
            // The "N" format gives 32 hex digits with no hyphens; a deserializer that sets id
            // after construction overwrites this generated value.
            id = Guid.NewGuid().ToString("N");
        }
        public int accessType { get; set; }
        public string courseId { get; set; }
        public string createTime { get; set; }
        public string createUserId { get; set; }
        public string exportTime { get; set; }
        public string id { get; set; }
        public string mpId { get; set; }
        public string mpIp { get; set; }
        public string pcId { get; set; }
        public string pcIp { get; set; }
        public string updateTime { get; set; }
        public string updateUserId { get; set; }
    }
}
