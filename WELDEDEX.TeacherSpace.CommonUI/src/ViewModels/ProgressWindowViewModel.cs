using Prism.Mvvm;

namespace WELDEDEX.TeacherSpace.CommonUI.ViewModels
{
    public class ProgressWindowViewModel : BindableBase
    {
        private string title;
        public string Title { get => title; set => SetProperty(ref title, value); }

        private string status;
        public string Status { get => status; set => SetProperty(ref status, value); }
    }
}
