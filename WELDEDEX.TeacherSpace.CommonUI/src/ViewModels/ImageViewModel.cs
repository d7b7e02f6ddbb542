/*
 * Holds a single bindable file name, raising change notification only when a different value is
 * assigned.
 */
using Prism.Services.Dialogs;
using WELDEDEX.TeacherSpace.Common;
using Prism.Mvvm;

namespace WELDEDEX.TeacherSpace.CommonUI.ViewModels
{
    public class ImageViewModel : BindableBase
    {
        private string fileName;
        public string FileName
        {
            get => fileName;
            set
            {
                SetProperty(ref fileName, value);
            }
        }
    }
}
