using Prism.Mvvm;

namespace WELDEDEX.TeacherSpace.ViewModels
{
    /// <summary>
    /// 主窗口的个人中心面板（MainWindowViewModel.PersonalCenter），暂无内容
    /// </summary>
    public class PersonalCenterViewModel : BindableBase
    {
    }
}
