using System.Windows;
using System.Windows.Interop;

namespace WELDEDEX.TeacherSpace.Common.HelperCommon
{
    /// <summary>
    /// 将 Window 转换成 IWin32Window
    /// </summary>
    public class WindowToWin32Wnd : System.Windows.Forms.IWin32Window
    {
        /// <summary>
        /// 作为 IWin32Window 构造函数
        /// </summary>
        /// <param name="wnd">窗口</param>
        public WindowToWin32Wnd(Window wnd)
        {
            WindowInteropHelper helper = new WindowInteropHelper(wnd);
            wndHandle = helper.Handle;
        }

        private System.IntPtr wndHandle = System.IntPtr.Zero;
        /// <summary>
        /// IWin32Window 接口的实现
        /// </summary>
        public System.IntPtr Handle
        {
            get { return wndHandle; }
        }
    }
}
