using System.Windows;

namespace WELDEDEX.TeacherSpace.Course.Views
{
    /// <summary>
    /// 图片预览窗体（ClipItemProfile 的展示类型）
    /// </summary>
    public class ImageShow : Window
    {
    }
}
