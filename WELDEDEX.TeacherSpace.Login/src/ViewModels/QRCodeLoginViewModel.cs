/*
 * A bindable view model that holds no state and exposes no commands. A view bound to it gets only
 * BindableBase's change notification.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using WELDEDEX.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.Core;
using WELDEDEX.TeacherSpace.Core.Model;
using WELDEDEX.TeacherSpace.Login.HelperCommon;
using WELDEDEX.TeacherSpace.Common;
using System.Windows.Controls;
using WELDEDEX.TeacherSpace.CommonUI.Views;

namespace WELDEDEX.TeacherSpace.Login.ViewModels
{
    public class QRCodeLoginViewModel : BindableBase
    {
        public QRCodeLoginViewModel()
        {
        }

    }
}
