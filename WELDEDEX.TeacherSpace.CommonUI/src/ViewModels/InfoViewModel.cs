/*
 * Configures the shared layout dialog as an information or error message. It adds the message
 * text, an optional header, and an error code whose visibility it controls. The caller picks a
 * constructor to set the wording, then passes the instance under "ViewModel". OnDialogOpened calls
 * CopyTo on that instance with the opened dialog as the target.
 */
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Windows;
using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.Styles;

namespace WELDEDEX.TeacherSpace.CommonUI.ViewModels
{
    /// <summary>
    /// 信息提示窗口
    /// </summary>
    public class InfoViewModel : LayoutWindowViewModel
    {
        #region 属性

        /// <summary>
        /// 提示语
        /// </summary>
        private string info;
        public string Info { get => info; set => SetProperty(ref info, value); }

        private string infoHeader;
        public string InfoHeader
        {
            get => infoHeader;
            set => SetProperty(ref infoHeader, value);
        }

        private bool showHeader;
        /// <summary>
        /// 显示头部
        /// </summary>
        public bool ShowHeader
        {
            get => showHeader;
            set => SetProperty(ref showHeader, value);
        }



        private string errorCode;
        /// <summary>
        /// 错误码
        /// </summary>
        public string ErrorCode
        {
            get => errorCode;
            set => SetProperty(ref errorCode, value);
        }

        /// <summary>
        /// Collapsed by default; only the error constructor makes the code visible.
        /// </summary>
        private Visibility hiddenErrorCode = Visibility.Collapsed;
        /// <summary>
        /// 隐藏错误码
        /// </summary>
        public Visibility HiddenErrorCode
        {
            get
            {
                return hiddenErrorCode;
            }
            set
            {
                SetProperty(ref hiddenErrorCode, value);
            }
        }
        #endregion



        /// <summary>
        /// new InfoViewModel() binds here rather than to the constructor whose parameters all have
        /// defaults.
        /// </summary>
        public InfoViewModel()
        {
            this.Title = "提示";
            this.Status = "";
            this.NoTitle = "取消";
            this.YesTitle = "确定";
            this.ErrorCode = "";
        }

        /// <summary>
        /// For any type other than Info, only the message is set, so Title, the button labels and
        /// ShowCancel keep the LayoutWindowViewModel field defaults.
        /// </summary>
        public InfoViewModel(string info = "", EDialogType eDialogType = EDialogType.Info)
        {
            this.Info = info;
            if (eDialogType == EDialogType.Info)
            {
                this.ShowCancel = false;
                this.Title = "温馨提示";
                this.ErrorCode = "";
                this.Info = info;
                this.YesTitle = "知道了";
                this.HiddenErrorCode = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Only EDialogType.Error applies the error wording and shows the code; with any other
        /// type, the errorCode argument is ignored.
        /// </summary>
        public InfoViewModel(string info, EDialogType eDialogType, string errorCode)
        {
            this.Info = info;
            if (eDialogType == EDialogType.Error)
            {
                this.ShowCancel = false;
                this.Title = "信息反馈";
                this.ErrorCode = errorCode;
                this.Info = info;
                this.YesTitle = "好的";
                this.HiddenErrorCode = Visibility.Visible;
            }
        }

        public override void OnDialogOpened(Prism.Services.Dialogs.IDialogParameters parameters)
        {
            // parameters is used without a null check. When the lookup yields null, the
            // constructor's values stay in place.
            var vmodel = parameters.GetValue<InfoViewModel>("ViewModel");
            if (vmodel != null)
            {
                vmodel.CopyTo(this);
            }
        }
    }
}
