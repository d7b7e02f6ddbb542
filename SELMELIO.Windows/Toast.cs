using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;

namespace SELMELIO.Windows
{
    /// <summary>提示的图标（颜色）。成功、错误和 correct 是调用方使用的别名</summary>
    public enum ToastMessageIconType
    {
        Info,
        Success,
        Correct,
        Caution,
        Warning,
        Error,
        成功 = Success,
        错误 = Error,
        correct = Correct
    }

    /// <summary>带标题的提示的类型（SDK 窗口）</summary>
    public enum ToastType
    {
        INFO,
        WARN
    }

    /// <summary>提示器显示几秒钟的短消息</summary>
    public class ToastInfo
    {
        public ToastInfo()
        {
        }

        public ToastInfo(string content)
        {
            Content = content;
        }

        public ToastInfo(string title, string content, ToastType type)
        {
            Title = title;
            Content = content;
            IconType = type == ToastType.WARN ? ToastMessageIconType.Warning : ToastMessageIconType.Info;
        }

        public string Title { get; set; }

        public string Content { get; set; }

        /// <summary>消息文本（同 Content）</summary>
        public string Info
        {
            get { return Content; }
        }

        public ToastMessageIconType IconType { get; set; }

        /// <summary>该提示所答复的 SDK 消息的请求 id</summary>
        public string Token { get; set; }

        /// <summary>提示所报告的操作（接收方可据此处理，如购买）</summary>
        public string Action { get; set; }
    }

    /// <summary>进程内的提示回调，供各视图订阅</summary>
    public static class ToastHanlder
    {
        public static Action<ToastInfo> toastHandler;
    }

    /// <summary>单个元素的提示器：在其上方显示提示，三秒后隐藏</summary>
    public class ToastWin : Popup
    {
        private static readonly ConditionalWeakTable<FrameworkElement, ToastWin> sToasters = new ConditionalWeakTable<FrameworkElement, ToastWin>();

        private readonly TextBlock mText = new TextBlock { Foreground = Brushes.White, FontSize = 16, TextWrapping = TextWrapping.Wrap, MaxWidth = 480 };
        private readonly Border mBorder;
        private readonly DispatcherTimer mTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };

        private ToastWin(FrameworkElement target, bool center)
        {
            PlacementTarget = target;
            Placement = center ? PlacementMode.Center : PlacementMode.Relative;
            AllowsTransparency = true;
            mBorder = new Border { CornerRadius = new CornerRadius(4), Padding = new Thickness(20, 10, 20, 10), Child = mText };
            Child = mBorder;
            mTimer.Tick += (s, e) =>
            {
                mTimer.Stop();
                IsOpen = false;
            };
        }

        /// <summary>目标元素的提示器（首次使用时创建）；center 时提示显示在其中间，否则在其左上角</summary>
        public static ToastWin GetToaster(FrameworkElement target, bool center)
        {
            return sToasters.GetValue(target, t => new ToastWin(t, center));
        }

        public void ShowInfo(ToastInfo info)
        {
            if (info == null)
            {
                return;
            }
            mText.Text = string.IsNullOrEmpty(info.Title) ? info.Content : info.Title + " " + info.Content;
            mBorder.Background = new SolidColorBrush(ColorOf(info.IconType));
            IsOpen = true;
            mTimer.Stop();
            mTimer.Start();
        }

        private static Color ColorOf(ToastMessageIconType type)
        {
            switch (type)
            {
                case ToastMessageIconType.Error:
                    return Color.FromArgb(0xE0, 0xC0, 0x39, 0x2B);
                case ToastMessageIconType.Warning:
                case ToastMessageIconType.Caution:
                    return Color.FromArgb(0xE0, 0xD3, 0x84, 0x00);
                case ToastMessageIconType.Success:
                case ToastMessageIconType.Correct:
                    return Color.FromArgb(0xE0, 0x27, 0xAE, 0x60);
                default:
                    return Color.FromArgb(0xE0, 0x33, 0x33, 0x33);
            }
        }
    }
}
