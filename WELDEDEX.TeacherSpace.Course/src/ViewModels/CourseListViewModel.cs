/*
 * Bindable Prism view model that declares no properties or commands, and its parameterless
 * constructor does nothing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.Common.Extentions;
using WELDEDEX.TeacherSpace.CommonUI;
using WELDEDEX.TeacherSpace.Core.Model;

namespace WELDEDEX.TeacherSpace.Course.ViewModels
{
    public class CourseListViewModel : Prism.Mvvm.BindableBase
    {
        public CourseListViewModel()
        {

        }
    }
}
