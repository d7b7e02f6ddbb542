/*
 * Contract for view models exposing a content control and a toolbar control.
 */
using System.Windows.Controls;

namespace WELDEDEX.TeacherSpace.Course.ViewModels
{
    public interface IClipViewModel
    {
        Control ContentView { get; set; }

        Control ToolbarView { get; set; }
    }
}
