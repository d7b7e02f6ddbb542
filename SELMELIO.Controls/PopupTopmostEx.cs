using System.Windows.Controls.Primitives;

namespace SELMELIO.Controls
{
    /// <summary>Popup used for panels opened over the reader window.</summary>
    public class PopupTopmostEx : Popup
    {
    }
}
