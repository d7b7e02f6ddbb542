// Stand-in for Extended.Wpf.Toolkit (not served here): only the members this suite calls.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Keyword box of lanvoto.core KeywordSearchControl.xaml; the suite uses only its TextBox members.
    /// </summary>
    public class WatermarkTextBox : TextBox
    {
    }
}
