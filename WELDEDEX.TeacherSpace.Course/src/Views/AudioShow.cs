using System.Windows;

namespace WELDEDEX.TeacherSpace.Course.Views
{
    /// <summary>
    /// 音频预览窗体（ClipItemProfile 的展示类型）
    /// </summary>
    public class AudioShow : Window
    {
    }
}
