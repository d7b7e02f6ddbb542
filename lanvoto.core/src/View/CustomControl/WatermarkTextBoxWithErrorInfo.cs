using SELMELIO.Controls;

namespace lanvoto.core.View.CustomControl
{
    /// <summary>
    /// 带水印的关键字输入框
    /// </summary>
    public class WatermarkTextBoxWithErrorInfo : WatermarkTextBox
    {
    }
}
