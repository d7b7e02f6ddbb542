/*
 * Base view model for the shared dialog window. It implements Prism's IDialogAware, exposes the
 * title, status and button labels the window binds to, and turns its Close, No and Yes commands
 * into RequestClose calls. Each command records a Result and attaches whatever GetDialogParam
 * returns, which is null here unless a subclass such as ExportCourseViewModel overrides it. The
 * opener can veto Yes through CanCloseCallBack. Subclasses override OnDialogOpened to load their
 * state.
 */
using System;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System.Windows;
using Prism.Commands;

namespace WELDEDEX.TeacherSpace.CommonUI.ViewModels
{
    /// <summary>
    /// Layout窗口
    /// </summary>
    public class LayoutWindowViewModel : BindableBase, IDialogAware
    {
        /// <summary>
        /// Optional veto for the Yes command, called with this view model. Returning false keeps
        /// the dialog open and leaves Result unchanged; when the field is null, Yes always closes.
        /// </summary>
        public Func<object, bool> CanCloseCallBack;

        /// <summary>
        /// Defaults that apply to subclasses whose constructors do not overwrite them. CanOK starts
        /// true, so OK is enabled unless a subclass clears it.
        /// </summary>
        private string title = "提示";
        private string status = "";
        private string noTitle = "取消";
        private string yesTitle = "确认";
        private bool showCancel = true;
        private  bool isTopMost;
        private  bool showClose;
        private bool isLoading;
        private bool canOK = true;
        
        public LayoutWindowViewModel()
        {
        }

        public event Action<IDialogResult> RequestClose;
        /// <summary>
        /// Returns true, so closing is always allowed unless a subclass overrides this.
        /// </summary>
        public virtual bool CanCloseDialog()
        {
            return true;
        }

        public virtual void OnDialogClosed()
        {
        }

        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
        }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                SetProperty(ref title, value);
            }
        }
        /// <summary>
        /// 状态
        /// </summary>
        public string Status
        {
            get
            {
                return status;
            }
            set
            {
                SetProperty(ref status, value);
            }
        }
        /// <summary>
        /// 取消标题
        /// </summary>
        public string NoTitle
        {
            get
            {
                return noTitle;
            }
            set
            {
                SetProperty(ref noTitle, value);
            }
        }
        /// <summary>
        /// 确认标题
        /// </summary>
        public string YesTitle
        {
            get
            {
                return yesTitle;
            }
            set
            {
                SetProperty(ref yesTitle, value);
            }
        }
        /// <summary>
        /// 显示取消
        /// </summary>
        public bool ShowCancel
        {
            get
            {
                return showCancel;
            }
            set
            {
                SetProperty(ref showCancel, value);
            }
        }

        /// <summary>
        /// 顶部显示
        /// </summary>
        public bool IsTopMost
        {
            get
            {
                return isTopMost;
            }
            set
            {
                SetProperty(ref isTopMost, value);
            }
        }

        /// <summary>
        /// 关闭按钮
        /// </summary>
        public bool ShowClose
        {
            get { return showClose; }
            set { SetProperty(ref showClose, value); }
        }

        /// <summary>
        /// 数据加载
        /// </summary>
        public bool IsLoading
        {
            get { return isLoading; }
            set { this.SetProperty(ref isLoading, value); }
        }

        /// <summary>
        /// Whether the OK button is enabled; ExportCourseViewModel clears it while its data is
        /// loading.
        /// </summary>
        public bool CanOK
        {
            get { return canOK; }
            set { SetProperty(ref canOK, value); }
        }

        /// <summary>
        /// 关闭窗口的信息
        /// </summary>
        public ButtonResult Result { get; set; }

        #region  关闭窗口
        /// <summary>
        /// Commands are created on first access and cached, so every binding gets the same
        /// instance.
        /// </summary>
        DelegateCommand _close;
        /// <summary>
        /// 关闭窗口
        /// </summary>
        public DelegateCommand CloseCommand
        {
            get
            {
                if (_close == null)
                    _close = new DelegateCommand(new Action(ExecuteCloseCommand));

                return _close;
            }
        }

        public virtual void ExecuteCloseCommand()
        {
            // Result records No while Prism receives ButtonResult.None, so code that reads only
            // Result cannot tell closing apart from cancelling.
            Result = ButtonResult.No;

            RequestClose?.Invoke(new DialogResult(ButtonResult.None, GetDialogParam()));
        }

        #endregion

        #region  取消
        DelegateCommand _no;
        /// <summary>
        /// 取消
        /// </summary>
        public DelegateCommand NoCommand
        {
            get
            {
                if (_no == null)
                    _no = new DelegateCommand(new Action(ExecuteNoCommand));

                return _no;
            }
        }

        public virtual void ExecuteNoCommand()
        {
            Result = ButtonResult.No;
            RequestClose?.Invoke(new DialogResult(ButtonResult.No, GetDialogParam()));
        }

        #endregion


        #region  确认
        DelegateCommand _yes;
        /// <summary>
        /// 确认
        /// </summary>
        public DelegateCommand YesCommand
        {
            get
            {
                if (_yes == null)
                    _yes = new DelegateCommand(new Action(ExecuteYesCommand));

                return _yes;
            }
        }

        /// <summary>
        /// Reports ButtonResult.Yes, whereas ErrorViewModel and TipsViewModel report OK.
        /// </summary>
        public virtual void ExecuteYesCommand()
        {
            // 调用方可拒绝关闭，如名称已被占用（此时由其设置 Status）
            if (CanCloseCallBack != null && !CanCloseCallBack(this))
            {
                return;
            }
            // Result is set only after the veto passes, so a refused close leaves the earlier
            // Result in place.
            Result = ButtonResult.Yes;
            RequestClose?.Invoke(new DialogResult(ButtonResult.Yes, GetDialogParam()));
        }
        #endregion

        /// <summary>
        /// Returns null here, so close results carry no parameters unless a subclass overrides
        /// this.
        /// </summary>
        public virtual IDialogParameters GetDialogParam()
        {
            return null;
        }
    }
}
