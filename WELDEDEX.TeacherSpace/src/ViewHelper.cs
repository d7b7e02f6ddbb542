using System;
using Prism.Services.Dialogs;

namespace WELDEDEX.TeacherSpace
{
    public static class ViewHelper
    {
        /// <summary>
        /// 以模态方式显示以 <paramref name="name"/> 注册的对话框视图，并把结果交给回调。
        /// 套件只注册了一个对话框窗口（LayoutWindow），由 <paramref name="windowName"/> 指定
        /// </summary>
        public static void ShowDialog(IDialogService dialogService, string name, DialogParameters parameters,
            Action<IDialogResult> callback, string windowName = null)
        {
            dialogService.ShowDialog(name, parameters, callback);
        }
    }
}
