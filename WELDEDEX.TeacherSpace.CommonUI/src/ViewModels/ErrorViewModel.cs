/*
 * Holds the text and button state of a failure prompt shown through the Prism dialog service. Its
 * Close, No and Yes commands each raise RequestClose with a different ButtonResult. The caller
 * usually builds an instance with the two-argument constructor, which picks open or loading
 * wording, and passes it under the "ViewModel" key. OnDialogOpened then calls CopyTo on that
 * instance with the opened dialog as the target. GetDialogParam supplies the parameters attached
 * to every close result; it returns null unless a subclass overrides it.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using WELDEDEX.TeacherSpace.Common;

namespace WELDEDEX.TeacherSpace.CommonUI.ViewModels
{
    public class ErrorViewModel : BindableBase, IDialogAware
    {

        #region

        /// <summary>
        /// Backing fields for the bindable properties below. Each setter goes through SetProperty,
        /// so the view is notified only when a value actually changes.
        /// </summary>
        private string title;
        private string tbFileTip;
        private string tbBookName;
        private string btToolTip;
        private string nobutton;
        private string yesButton;
        private bool showCancel;


        /// <summary>
        /// 构造函数
        /// </summary>
        public ErrorViewModel()
        {
            this.BtToolTip = "更换打开方式";
            this.TbFileTip = "打开失败请重试！";
            this.TbBookName = "";
            this.NoButton = "取消";
            this.YesButton = "重新加载";
            this.ShowCancel = true;
        }


        /// <summary>
        /// Both parameters are optional, but new ErrorViewModel() still binds to the parameterless
        /// constructor, because C# prefers the overload that needs no default arguments. The
        /// Loading case sets no BtToolTip, so it stays null. An olType that matches neither case
        /// leaves every field at its default: null strings and ShowCancel false.
        /// </summary>
        public ErrorViewModel(string tbBookName = "", OpenOrLoadingType olType = OpenOrLoadingType.Open)
        {
            switch (olType)
            {
                case OpenOrLoadingType.Open:
                    this.ShowCancel = true;
                    this.BtToolTip = "更换打开方式";
                    this.TbFileTip = "打开失败，请重试！";
                    this.TbBookName = tbBookName;
                    this.NoButton = "取消";
                    this.YesButton = "重新打开";
                    break;
                case OpenOrLoadingType.Loading:
                    this.ShowCancel = true;                   
                    this.TbFileTip = "加载失败，请重试！";
                    this.TbBookName = tbBookName;
                    this.NoButton = "取消";
                    this.YesButton = "重新加载";
                    break;
            }
            
        }


        /// <summary>
        /// 提示标题
        /// </summary>
        public string Title { get => title; set => SetProperty(ref title, value); }
        /// <summary>
        /// 文档提示
        /// </summary>
        public string TbFileTip { get => tbFileTip; set => SetProperty(ref tbFileTip, value); }
        public string TbBookName { get => tbBookName; set => SetProperty(ref tbBookName, value); }

        /// <summary>
        /// 更换打开方式
        /// </summary>
        public string BtToolTip { get => btToolTip; set => SetProperty(ref btToolTip, value); }

        /// <summary>
        /// 取消
        /// </summary>
        public string NoButton { get => nobutton; set => SetProperty(ref nobutton, value); }

        public string YesButton { get => yesButton; set => SetProperty(ref yesButton, value); }

        public bool ShowCancel { get=> showCancel; set=>SetProperty(ref showCancel , value); } 

        #endregion


        /// <summary>
        /// GetValue is called on parameters without a null check, so a null parameters object
        /// throws here. When the lookup yields null, the dialog keeps its current values.
        /// </summary>
        public void OnDialogOpened(IDialogParameters parameters)
        {
            var vmodel = parameters.GetValue<ErrorViewModel>("ViewModel");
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
        /// Each command is created on first read of its property and cached, so every binding
        /// receives the same DelegateCommand instance.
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

       /// <summary>
       /// 取消
       /// </summary>
        public virtual void  ExecuteCloseCommand()
        {
            // Close reports ButtonResult.None, which is distinct from No, so the opener can tell
            // dismissing the window apart from pressing the cancel button.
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
        public virtual void ExecuteNoCommand()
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
        public virtual void ExecuteYesCommand()
        {
            // Confirmation reports ButtonResult.OK, not the ButtonResult.Yes that
            // LayoutWindowViewModel uses.
            RequestClose?.Invoke(new DialogResult(ButtonResult.OK, GetDialogParam()));
        }

        #endregion

        #endregion

        /// <summary>
        /// Returning null means close results carry no parameters. A subclass can override this to
        /// send data back with the button result.
        /// </summary>
        public virtual IDialogParameters GetDialogParam()
        {
            return null;
        }

    }
}
