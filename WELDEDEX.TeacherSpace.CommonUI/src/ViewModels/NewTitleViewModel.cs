using Prism.Services.Dialogs;
using WELDEDEX.TeacherSpace.Common;

namespace WELDEDEX.TeacherSpace.CommonUI.ViewModels
{
    /// <summary>
    /// 输入名称（如新课件的名称）；调用方的实例以对话框参数 "ViewModel" 传入
    /// </summary>
    public class NewTitleViewModel : LayoutWindowViewModel
    {
        private string editTitle;
        /// <summary>
        /// 输入项标题
        /// </summary>
        public string EditTitle { get => editTitle; set => SetProperty(ref editTitle, value); }

        private string editName;
        /// <summary>
        /// 输入的名称
        /// </summary>
        public string EditName { get => editName; set => SetProperty(ref editName, value); }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            var vmodel = parameters?.GetValue<NewTitleViewModel>("ViewModel");
            if (vmodel != null)
            {
                vmodel.CopyTo(this);
                CanCloseCallBack = vmodel.CanCloseCallBack;
            }
        }

        public override IDialogParameters GetDialogParam()
        {
            var param = new DialogParameters();
            param.Add("ViewModel", this);
            return param;
        }
    }
}
