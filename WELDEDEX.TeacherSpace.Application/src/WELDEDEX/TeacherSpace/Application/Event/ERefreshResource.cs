/*
 * Lists kinds of resource refresh; None is zero, so it is the default.
 */
using WELDEDEX.TeacherSpace.Core.Model;

namespace WELDEDEX.TeacherSpace.Application.Event
{
    public enum ERefreshResource
    {
        None = 0,
        Add,
        Edit,
        Sync
    }
}
