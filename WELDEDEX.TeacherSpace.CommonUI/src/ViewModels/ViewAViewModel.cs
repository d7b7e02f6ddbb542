using Prism.Mvvm;

namespace WELDEDEX.TeacherSpace.CommonUI.ViewModels
{
    public class ViewAViewModel : BindableBase
    {
    }
}
