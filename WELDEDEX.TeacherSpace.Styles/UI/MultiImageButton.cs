using System.Windows.Controls;

namespace WELDEDEX.TeacherSpace.Styles.UI
{
    /// <summary>
    /// 窗口标题栏按钮（最小化、关闭）
    /// </summary>
    public class MultiImageButton : Button
    {
    }
}
