// Stand-in for SharpVectors (not served here): only the members this suite calls.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://sharpvectors.codeplex.com/svgc/", "SharpVectors.Converters")]

namespace SharpVectors.Converters
{
    /// <summary>
    /// SVG box named in WELDEDEX.TeacherBoard.CommonUI ToolWindow.xaml, which sets no SVG source on it; it shows nothing.
    /// </summary>
    public class SvgViewbox : Viewbox
    {
    }
}
