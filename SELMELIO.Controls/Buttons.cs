using System.Windows.Controls;

namespace SELMELIO.Controls
{
    /// <summary>Button shown as an image (its look comes from the caller's style).</summary>
    public class ImageButton : Button
    {
    }

    /// <summary>Button shown as an icon-font glyph (its Content).</summary>
    public class IconButton : Button
    {
    }
}
