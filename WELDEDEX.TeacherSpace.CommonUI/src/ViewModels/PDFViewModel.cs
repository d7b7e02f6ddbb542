using Prism.Mvvm;

namespace WELDEDEX.TeacherSpace.CommonUI.ViewModels
{
    public class PDFViewModel : BindableBase
    {
        private string fileName;
        public string FileName { get => fileName; set => SetProperty(ref fileName, value); }
    }
}
