/*
 * Records one opening of a course on a PC, with the open time and the machine's id and address;
 * the constructor assigns a fresh id in the hyphen-free "N" format.
 */
using System;

namespace WELDEDEX.TeacherSpace.Core.Model
{
    [Serializable]
    public class CourseOpenRecord
    {
        public CourseOpenRecord()
        {
            id = Guid.NewGuid().ToString("N");
        }
        public string courseId { get; set; }
        public string createTime { get; set; }
        public string createUserId { get; set; }
        public string openTime { get; set; }
        public string id { get; set; }
        public string pcId { get; set; }
        public string pcIp { get; set; }
        public string updateTime { get; set; }
        public string updateUserId { get; set; }
    }
}
