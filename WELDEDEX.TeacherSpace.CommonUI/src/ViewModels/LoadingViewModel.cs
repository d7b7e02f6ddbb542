/*
 * Supplies the status line, book name and percentage for a loading dialog run by Prism's dialog
 * service. An instance passed under the "ViewModel" dialog parameter is copied into the dialog's
 * own instance when it opens. Closing is never blocked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using WELDEDEX.TeacherSpace.Common;

namespace WELDEDEX.TeacherSpace.CommonUI.ViewModels
{
    public class LoadingViewModel : BindableBase, IDialogAware
    {
        public LoadingViewModel()
        {
            TbOpeningOrLoading = "正在打开...";
            TbLoadingPercent = "";
            TbBookName = "";
        }

        /// <summary>
        /// A call with no arguments binds to the parameterless constructor, not this one. With Open
        /// the percent is left null, and with Loading it defaults to "1%". Any other type value
        /// leaves all three strings null.
        /// </summary>
        public LoadingViewModel(string tbBookName = "", OpenOrLoadingType olType = OpenOrLoadingType.Open, string tbloadingpercent = "1%")
        {
            switch (olType)
            {
                case OpenOrLoadingType.Open:
                    TbOpeningOrLoading = "正在打开...";
                    TbBookName = tbBookName;
                    break;
                case OpenOrLoadingType.Loading:
                    TbOpeningOrLoading = "正在加载...";
                    TbBookName = tbBookName;
                    TbLoadingPercent = tbloadingpercent;
                    break;
            }
        }

        private string title;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        private string tbOpeningOrLoading;
        /// <summary>
        /// 正在打开或加载
        /// </summary>
        public string TbOpeningOrLoading
        {
            get { return tbOpeningOrLoading; }
            set { SetProperty(ref tbOpeningOrLoading, value); }
        }

        private string tbLoadingPercent;
        /// <summary>
        /// 加载进度
        /// </summary>
        public string TbLoadingPercent
        {
            get { return tbLoadingPercent; }
            set { SetProperty(ref tbLoadingPercent, value); }//加载进度
        }


        private string tbBookName;
        public string TbBookName
        {
            get { return tbBookName; }
            set { SetProperty(ref tbBookName, value); }
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            // When the parameter is null, the values set at construction stay.
            var model = parameters.GetValue<LoadingViewModel>("ViewModel");
            if (model != null)
            {
                model.CopyTo(this);
            }
        }

        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// Returning true means a close request is always accepted.
        /// </summary>
        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }
    }
}
