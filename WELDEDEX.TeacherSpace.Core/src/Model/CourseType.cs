/*
 * Enumerates the two course kinds, onlineclass and offlineclass.
 */
namespace WELDEDEX.TeacherSpace.Core.Model
{
    public enum CourseType
    {
        onlineclass,
        offlineclass
    }
}
