/*
 * Holds the title, icon, message and button labels of a prompt dialog. Its Close, No and Yes
 * commands raise RequestClose with ButtonResult.None, No and OK. Every constructor goes through
 * TipsViewModelImp, which sets the text, picks the icon from the dialog type, and resets both
 * button labels and ShowCancel. OnDialogOpened reads its source instance under the "TipsView" key,
 * not the "ViewModel" key the other dialogs use. The class derives only from BindableBase, so it
 * declares the IDialogAware members without listing that interface.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using WELDEDEX.TeacherSpace.Common;

namespace WELDEDEX.TeacherSpace.CommonUI.ViewModels
{
    /// <summary>
    /// 有提示语的 提示窗口
    /// </summary>
    public class TipsViewModel : BindableBase
    {
        #region 属性
        /// <summary>
        /// 标题图标
        /// </summary>
        private string titleIcon;
        public string TitleIcon
        {
            get => titleIcon;
            set
            {
                this.SetProperty(ref titleIcon, value);
            }
        }
        /// <summary>
        /// 标题
        /// </summary>
        private string title;
        public string Title { get => title; set => SetProperty(ref title, value); }
        /// <summary>
        /// 提示语
        /// </summary>
        private string info;
        public string Info { get => info; set => SetProperty(ref info, value); }
        /// <summary>
        /// 取消
        /// </summary>
        private string noButton;
        public string NoButton { get => noButton; set => SetProperty(ref noButton, value); }

        /// <summary>
        /// 确认
        /// </summary>
        private string yesButton;
        public string YesButton { get => yesButton; set => SetProperty(ref yesButton, value); }
        /// <summary>
        /// 是否显示取消按钮
        /// </summary>
        private bool showCancel;
        public bool ShowCancel { get => showCancel; set => SetProperty(ref showCancel, value); }

        #endregion



        /// <summary>
        /// new TipsViewModel() binds here and produces the info icon, the default title and an
        /// empty message.
        /// </summary>
        public TipsViewModel()
        {
            TipsViewModelImp("提示：", "");
            this.ShowCancel = true;
        }

        /// <summary>
        /// A call with a single string argument binds to TipsViewModel(string info) instead, so
        /// that string becomes the message, not the title.
        /// </summary>
        public TipsViewModel(string title = "提示", string info = "", EDialogType eDialogType = EDialogType.Info)
        {
            TipsViewModelImp(title, info, eDialogType);
        }
        public TipsViewModel(string info)
        {
            TipsViewModelImp("提示：", info);
        }
        /// <summary>
        /// Can also be called after construction to reconfigure the prompt. It always resets both
        /// button labels to their defaults and turns ShowCancel back on, discarding any earlier
        /// changes to them.
        /// </summary>
        public void TipsViewModelImp(string title, string info, EDialogType eDialogType=EDialogType.Info)
        {         
            this.Title = title;
            this.Info = info;
            // None, Info and any unlisted value fall through to the info icon. The paths are WPF
            // pack URIs into the Styles assembly's images.
            switch (eDialogType)
            {
                case EDialogType.Warning:
                    this.TitleIcon = "/WELDEDEX.TeacherSpace.Styles;component/Images/window/tipview_warning.png";
                    break;

                case EDialogType.Error:
                    this.TitleIcon = "/WELDEDEX.TeacherSpace.Styles;component/Images/window/tipview_error.png";
                    break;
                case EDialogType.Success:
                    this.TitleIcon = "/WELDEDEX.TeacherSpace.Styles;component/Images/window/tipview_success.png";
                    break;
                case EDialogType.None:
                case EDialogType.Info:
                default:                    
                    this.TitleIcon = "/WELDEDEX.TeacherSpace.Styles;component/Images/window/tipview_info.png";
                    break;
            }

            this.NoButton = "取消";
            this.YesButton = "确定";
            this.ShowCancel = true;
        }

        /// <summary>
        /// A null message becomes empty, and a code that is not blank is appended on a new line.
        /// For example, ("Failed", "E1") gives "Failed\n错误码：E1", while a blank code leaves the
        /// message unchanged.
        /// </summary>
        public void SetMessage(string message,string code)
        {
            string str = message ?? "";
            if (!string.IsNullOrWhiteSpace(code))
            {
                str += ("\n错误码：" + code);
            }
            Info = str;
        }



        public void OnDialogOpened(IDialogParameters parameters)
        {
            // parameters is used without a null check. When the lookup yields null, the current
            // values stay in place.
            var vmodel = parameters.GetValue<TipsViewModel>("TipsView");
            if (vmodel != null)
            {
                vmodel.CopyTo(this);
            }
        }

        public event Action<IDialogResult> RequestClose;
        
        public bool CanCloseDialog() => true;
        
        public void OnDialogClosed() { }

        #region command



        #region  关闭窗口
        /// <summary>
        /// Commands are created on first access and reused after that.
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
        public void ExecuteCloseCommand()
        {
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

        /// <summary>
        /// 取消
        /// </summary>
        public void ExecuteNoCommand()
        {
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
        /// 确认
        /// </summary>
        public void ExecuteYesCommand()
        {
            // Reports OK, matching ErrorViewModel rather than the Yes that LayoutWindowViewModel
            // uses.
            RequestClose?.Invoke(new DialogResult(ButtonResult.OK, GetDialogParam()));
        }

        #endregion

        #endregion

        /// <summary>
        /// Not virtual and returns null, so close results from this dialog carry no parameters.
        /// </summary>
        public IDialogParameters  GetDialogParam()
        {
            return null;
        }

    }
}
