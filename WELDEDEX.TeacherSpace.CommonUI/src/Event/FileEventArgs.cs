using System;

namespace WELDEDEX.TeacherSpace.CommonUI.Event
{
    /// <summary>
    /// 用其程序打开文档的结果：要嵌入的窗口，或失败原因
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
