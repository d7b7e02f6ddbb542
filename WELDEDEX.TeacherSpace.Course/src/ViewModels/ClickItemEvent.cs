/*
 * Prism pub/sub event that carries a clicked ResCommonItem to its subscribers.
 */
using Prism.Events;
using WELDEDEX.TeacherSpace.CommonUI;

namespace WELDEDEX.TeacherSpace.Course.ViewModels
{
    public class ClickItemEvent : PubSubEvent<ResCommonItem> { }
}
