using System.Windows.Controls;

namespace WELDEDEX.TeacherSpace.Styles.UI
{
    /// <summary>
    /// Button of the window title bars (minimise, close).
    /// </summary>
    public class MultiImageButton : Button
    {
    }
}
