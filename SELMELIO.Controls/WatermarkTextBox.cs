using System.Windows.Controls;

namespace SELMELIO.Controls
{
    /// <summary>套件输入框用的文本框</summary>
    public class WatermarkTextBox : TextBox
    {
    }
}
