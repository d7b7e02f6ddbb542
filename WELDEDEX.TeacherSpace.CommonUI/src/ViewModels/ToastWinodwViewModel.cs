/*
 * Supplies the icon, optional image style and message for a toast notification. The two-argument
 * constructor maps the toast kind to an icon resource and sets the text. The properties raise
 * change notification if they are reassigned later.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System.Windows;
using WELDEDEX.TeacherSpace.Common;

namespace WELDEDEX.TeacherSpace.CommonUI.ViewModels
{
    public class ToastWinodwViewModel : BindableBase
    {
        #region 属性

        /// <summary>
        /// 图标
        /// </summary>
        private string toastImage;
        public string ToastImage
        {
            get { return toastImage; }
            set
            {
                this.SetProperty(ref toastImage, value);
            }
        }

        private Style toastStyle;
        public Style ToastStyle
        {
            get { return toastStyle; }
            set
            {
                SetProperty(ref toastStyle, value);
            }
        }
        /// <summary>
        /// 提示语
        /// </summary>
        private string toastMsg;
        public string ToastMsg
        {
            get { return toastMsg; }
            set
            {
                SetProperty(ref toastMsg, value);
            }
        }


        #endregion

        #region 构造函数

        /// <summary>
        /// Leaves the image, style and message null until they are set through the properties.
        /// </summary>
        public ToastWinodwViewModel()
        {

        }
        public ToastWinodwViewModel(ToastEnum.ImageEnum imageEnum, string message)
        {
            // Image paths are pack URIs into this assembly's resources. A kind that matches no
            // case leaves ToastImage null, and only the message is set.
            switch (imageEnum)
            {
                case ToastEnum.ImageEnum.Success://成功
                    this.ToastImage = "/WELDEDEX.TeacherSpace.CommonUI;component/Resources/ToastSuccess.png";
                    break;
                case ToastEnum.ImageEnum.Error://失败
                    this.ToastImage = "/WELDEDEX.TeacherSpace.CommonUI;component/Resources/ToastError.png";
                    break;
                case ToastEnum.ImageEnum.Warning://警告
                    this.ToastImage = "/WELDEDEX.TeacherSpace.CommonUI;component/Resources/Toastwaring.png";
                    break;
                case ToastEnum.ImageEnum.Loading:
                    this.ToastImage = "/WELDEDEX.TeacherSpace.CommonUI;component/Resources/ToastLoading.png";
                    // Only the Loading kind gets a style. TryFindResource returns null for a
                    // missing key, and the as cast yields null for a resource that is not a Style,
                    // so ToastStyle can remain null.
                    this.ToastStyle = Application.Current.TryFindResource("ImageLoadingStyle") as Style;
                    break;
                case ToastEnum.ImageEnum.EventMsg: //事件通知
                    this.ToastImage = "/WELDEDEX.TeacherSpace.CommonUI;component/Resources/ToastEventInformation.png";
                    break;
                default:
                    break;
            }

            this.ToastMsg = message;
        }
        #endregion
    }
}
