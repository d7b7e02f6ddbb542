using System.Windows.Controls;

namespace SELMELIO.Controls
{
    /// <summary>Text box of the suite's input fields.</summary>
    public class WatermarkTextBox : TextBox
    {
    }
}
