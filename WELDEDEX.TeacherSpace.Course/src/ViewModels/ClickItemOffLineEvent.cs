/*
 * Prism pub/sub event that carries a ResCommonItem clicked for offline use to its subscribers.
 */
using Prism.Events;
using WELDEDEX.TeacherSpace.CommonUI;

namespace WELDEDEX.TeacherSpace.Course.ViewModels
{
    public class ClickItemOffLineEvent : PubSubEvent<ResCommonItem> { }
}
