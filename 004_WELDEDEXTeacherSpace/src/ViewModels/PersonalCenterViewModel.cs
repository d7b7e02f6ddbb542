using Prism.Mvvm;

namespace WELDEDEX.TeacherSpace.ViewModels
{
    /// <summary>
    /// The personal-centre panel of the main window (MainWindowViewModel.PersonalCenter); it holds nothing yet.
    /// </summary>
    public class PersonalCenterViewModel : BindableBase
    {
    }
}
