using System.Windows;

namespace WELDEDEX.TeacherSpace
{
    /// <summary>The teacher client's start.</summary>
    public partial class App : Application
    {
    }
}
