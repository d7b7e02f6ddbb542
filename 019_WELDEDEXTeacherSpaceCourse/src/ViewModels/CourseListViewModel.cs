using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.Common.Const;
using WELDEDEX.TeacherSpace.Common.Extentions;
using WELDEDEX.TeacherSpace.Common.Http;
using WELDEDEX.TeacherSpace.Common.Log;
using WELDEDEX.TeacherSpace.CommonUI;
using WELDEDEX.TeacherSpace.Core.Model;
using WELDEDEX.TeacherSpace.Core.Model.Course;
using WELDEDEX.TeacherSpace.Core.EventAggregatorCommon;
using WELDEDEX.TeacherSpace.Core.Services;
using WELDEDEX.TeacherSpace.Common.Helper;
using WELDEDEX.TeacherSpace.Common.Factory;
using WELDEDEX.TeacherSpace.Common.Enum;
using WELDEDEX.TeacherSpace.Core.Model.Events;

namespace WELDEDEX.TeacherSpace.Course.ViewModels
{
    public class CourseListViewModel : Prism.Mvvm.BindableBase
    {
        public CourseListViewModel()
        {

        }
    }
}
