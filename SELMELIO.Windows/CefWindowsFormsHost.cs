using System.Windows.Forms.Integration;

namespace SELMELIO.Windows
{
    /// <summary>在 WPF 窗口中承载 WinForms 浏览器控件（其 Child）</summary>
    public class CefWindowsFormsHost : WindowsFormsHost
    {
    }
}
