using System.Windows.Forms.Integration;

namespace SELMELIO.Windows
{
    /// <summary>Host of the WinForms browser control (its Child) inside WPF windows.</summary>
    public class CefWindowsFormsHost : WindowsFormsHost
    {
    }
}
