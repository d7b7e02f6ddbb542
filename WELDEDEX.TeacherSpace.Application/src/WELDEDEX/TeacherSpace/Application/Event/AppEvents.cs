/*
 * Declares Prism PubSubEvent types and the payload classes they carry. Publishers and subscribers
 * find each other through the event aggregator by event type, so each class here is a separate
 * channel, and its generic argument fixes what Publish must be given.
 */
using Prism.Events;
using System.Windows;
using WELDEDEX.TeacherSpace.Application.WebSocketData;

namespace WELDEDEX.TeacherSpace.Application.Event
{
    public class LeaveCourseEvent : PubSubEvent<string>
    {
    }

    public class OpenCourseData
    {
        /// <summary>
        /// 课程ID
        /// </summary>
        public string CourseId { get; set; }

        /// <summary>
        /// 资源ID
        /// </summary>
        public string ResourceId { get; set; }

        /// <summary>
        /// 班级ID：从手机端(讲台端)获取，用于展示备课端上课中使用
        /// </summary>
        public string ClassId { get; set; }
    }

    /// <summary>
    /// Its payload has the same CourseId, ResourceId and ClassId fields as ActionGoClass, so a
    /// start-class message's values can be copied across one to one.
    /// </summary>
    public class OpenCourseEvent : PubSubEvent<OpenCourseData>
    {
    }



    public class OpenPPTEvent : PubSubEvent<UIElement>
    {
    }



    /// <summary>
    /// Plain integer positions with no range checks; each one defaults to 0 when not set.
    /// </summary>
    public class SyncCourseData
    {
        public int PPTSlide { get; set; }
        public int PPTIndex { get; set; }
        public int ResourceIndex { get; set; }
    }

    public class SyncCourseEvent : PubSubEvent<SyncCourseData>
    {
    }

    public class SyncCourseActionEvent : PubSubEvent<string>
    {
    }

    public class RefreshResourceStateEvent : PubSubEvent<string>
    {
    }

    public class RefreshResourceData
    {
        
        public ERefreshResource DataType { get; set; }

        /// <summary>
        /// 替换资源返回的课程ID
        /// </summary>
        public string CourseId { get; set; }

        /// <summary>
        /// 资源ID
        /// </summary>
        public string ResourceId { get; set; }
    }

    public class RefreshResourceEvent : PubSubEvent<RefreshResourceData>
    {
    }

    /// <summary>
    /// PlayState is a bare int rather than an enum, so a value outside the three listed ones
    /// reaches subscribers unchanged.
    /// </summary>
    public class AudioPlayerData
    {
        public string ResourceId { get; set; }
        /// <summary>
        /// 0暂停，1播放,2播放完成
        /// </summary>
        public int PlayState { get; set; }
    }

    public class AudioPlayerEvent : PubSubEvent<AudioPlayerData>
    {
    }

    public class PullOnlineCourseWndEvent : PubSubEvent<bool>
    {
    }

    public class PPTPageChangedEvent : PubSubEvent<string>
    {
    }

    public class BoardDataChangedEvent : PubSubEvent<string>
    {
    }

    /// <summary>
    /// PPT二维码显示和关闭事件
    /// </summary>
    public class ShowMobileCodeEvent : PubSubEvent<bool>
    {
    }

    /// <summary>
    /// 黑板白板的显示或隐藏状态
    /// </summary>
    public class ShowTeacherBoarderEvent : PubSubEvent<bool>
    {
    }

    /// <summary>
    /// The payload is the ActionBase returned by ActionBase.ToAction, so subscribers test its
    /// runtime type or its Action name to tell the messages apart.
    /// </summary>
    public class ActionEvent : PubSubEvent<ActionBase>
    {
    }
}
