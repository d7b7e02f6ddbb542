// Stand-in for MahApps.Metro (not served here): only the members this suite calls.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// Base class of the suite's main windows (WELDEDEX.TeacherSpace MainWindow, WELDEDEX.TeacherSpace.Course GoCourseView and
    /// GoCourseOnlineViewWnd). They use only what Window has, so this adds nothing.
    /// </summary>
    public class MetroWindow : Window
    {
    }
}
