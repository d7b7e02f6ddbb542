using System;

namespace WELDEDEX.TeacherSpace.CommonUI.Event
{
    /// <summary>
    /// 向视图报告（NotifyHandler）、并由其所有者通知关闭文档（Notify）的视图模型
    /// </summary>
    public interface INotifyToView
    {
        event EventHandler<object> NotifyHandler;

        object Notify(object value);
    }
}
