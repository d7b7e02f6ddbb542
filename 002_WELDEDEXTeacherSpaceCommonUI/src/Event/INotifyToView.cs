using System;

namespace WELDEDEX.TeacherSpace.CommonUI.Event
{
    /// <summary>
    /// A view model that reports to its view (NotifyHandler) and is told by its owner to close its document (Notify).
    /// </summary>
    public interface INotifyToView
    {
        event EventHandler<object> NotifyHandler;

        object Notify(object value);
    }
}
