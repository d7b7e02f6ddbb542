using System;

namespace WELDEDEX.TeacherSpace.CommonUI.Event
{
    /// <summary>
    /// Result of opening a document in its own program: the window to embed, or why it failed.
    /// </summary>
    public class FileEventArgs : EventArgs
    {
        public IntPtr ExtraHwnd { get; set; }

        public string FileName { get; set; }

        public bool IsSuccess { get; set; }

        public string ErrorMsg { get; set; }

        public string ErrorType { get; set; }
    }
}
