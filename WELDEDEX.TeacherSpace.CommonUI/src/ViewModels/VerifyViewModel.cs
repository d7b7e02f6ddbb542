using System;
using Prism.Services.Dialogs;
using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.Core;

namespace WELDEDEX.TeacherSpace.CommonUI.ViewModels
{
    /// <summary>
    /// 讲授其他教师的课程前输入验证码。验证码由调用方的 CanCloseCallBack 校验，未提供时一律不通过。
    /// 错误达 MaxErrorCount 次后锁定对话框；最后锁定时间（ErrorTime）为当天的课程打开时即为锁定状态
    /// </summary>
    public class VerifyViewModel : LayoutWindowViewModel
    {
        public const int MaxErrorCount = 3;

        private bool lockedToday;

        public VerifyViewModel(VerifyInfo verifyInfo)
        {
            VerifyInfoItem = verifyInfo;
            Title = "请完成验证";
            YesTitle = "验证";
        }

        private string infoTitle;
        public string InfoTitle { get => infoTitle; set => SetProperty(ref infoTitle, value); }

        private string verifyCode;
        /// <summary>
        /// 输入的验证码
        /// </summary>
        public string VerifyCode { get => verifyCode; set => SetProperty(ref verifyCode, value); }

        public VerifyInfo VerifyInfoItem { get; set; }

        /// <summary>
        /// 最后验证失败的时间
        /// </summary>
        public DateTime ErrorTime { get; set; }

        /// <summary>
        /// 验证失败次数
        /// </summary>
        public int ErrorCount { get; set; }

        /// <summary>
        /// 验证已锁定时为 true，以便调用方记录失败
        /// </summary>
        public bool IsInValidate()
        {
            return lockedToday || ErrorCount >= MaxErrorCount;
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            var vmodel = parameters?.GetValue<VerifyViewModel>("ViewModel");
            if (vmodel != null)
            {
                vmodel.CopyTo(this);
                VerifyInfoItem = vmodel.VerifyInfoItem;
                CanCloseCallBack = vmodel.CanCloseCallBack;
            }
            lockedToday = ErrorTime.Date == DateTime.Today;
            if (lockedToday)
            {
                CanOK = false;
                Status = "今日验证失败次数过多，请明天再试";
            }
        }

        public override void ExecuteYesCommand()
        {
            if (IsInValidate())
            {
                return;
            }
            var check = CanCloseCallBack;
            if (check == null || !check(this))
            {
                ErrorCount++;
                ErrorTime = DateTime.Now;
                CanOK = !IsInValidate();
                Status = CanOK ? "验证码错误，请重新输入" : "今日验证失败次数过多，请明天再试";
                return;
            }
            CanCloseCallBack = null;
            base.ExecuteYesCommand();
        }

        public override IDialogParameters GetDialogParam()
        {
            var param = new DialogParameters();
            param.Add("ViewModel", this);
            return param;
        }
    }
}
