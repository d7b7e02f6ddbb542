using System.Windows.Controls.Primitives;

namespace SELMELIO.Controls
{
    /// <summary>在阅读器窗口上方打开面板用的弹出层</summary>
    public class PopupTopmostEx : Popup
    {
    }
}
