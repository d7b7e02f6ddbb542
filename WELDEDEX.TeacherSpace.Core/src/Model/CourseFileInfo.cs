/*
 * Two containers that pair a Course with its CourseUser. CourseFileInfo also carries the package's
 * CourseHeader, while CourseInfo leaves the header out.
 */
namespace WELDEDEX.TeacherSpace.Core.Model
{
    /// <summary>
    /// 课程包信息
    /// </summary>
    public class CourseFileInfo
    {
        public CourseHeader Header { get; set; }
        public CourseUser User { get; set; }
        public Course CourseInfo { get; set; }
    }

    /// <summary>
    /// 课程信息
    /// </summary>
    public class CourseInfo
    {
        public CourseUser User { get; set; }
        public Course Course { get; set; }
    }
}
