using System;
using Prism.Services.Dialogs;

namespace WELDEDEX.TeacherSpace
{
    public static class ViewHelper
    {
        /// <summary>
        /// Shows the dialog view registered under <paramref name="name"/> modally and hands its result to the
        /// callback. The suite registers one dialog window (LayoutWindow), so <paramref name="windowName"/> names it.
        /// </summary>
        public static void ShowDialog(IDialogService dialogService, string name, DialogParameters parameters,
            Action<IDialogResult> callback, string windowName = null)
        {
            dialogService.ShowDialog(name, parameters, callback);
        }
    }
}
