using System.Windows.Controls;

namespace SELMELIO.Controls
{
    /// <summary>图片按钮（外观由调用方样式决定）</summary>
    public class ImageButton : Button
    {
    }

    /// <summary>字体图标按钮（图标为其 Content）</summary>
    public class IconButton : Button
    {
    }
}
