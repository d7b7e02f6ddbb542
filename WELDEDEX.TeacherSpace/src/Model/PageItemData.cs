using System;
using System.Windows;
using Prism.Commands;
using Prism.Mvvm;

namespace WELDEDEX.TeacherSpace.Model
{
    /// <summary>
    /// 主窗口的一个标签页：首页或网页在新窗口中打开的页面
    /// </summary>
    public class PageItemData : BindableBase
    {
        private string title;
        private bool showLine;
        private double tabHanderWidth = 130;
        private double tabTextMarginWidth = 16;
        private DelegateCommand closeCommand;
        private object childView;

        /// <summary>标签页的键（页面地址）；已打开的页面直接选中，不再重复打开</summary>
        public string Id { get; set; }

        public object Tag { get; set; }

        /// <summary>页面视图（以 object 保存，使标签页管理在没有 WPF 的环境也能加载）</summary>
        public UIElement ChildView
        {
            get => (UIElement)childView;
            set => childView = value;
        }

        /// <summary>首页标签：宽度固定，不能关闭</summary>
        public bool IsHomeStyle { get; set; }

        /// <summary>标题由外壳设置，不取页面标题</summary>
        public bool IsSelfTitle { get; set; }

        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        /// <summary>标签页后的分隔线（选中标签页旁隐藏）</summary>
        public bool ShowLine
        {
            get => showLine;
            set => SetProperty(ref showLine, value);
        }

        public double TabHanderWidth
        {
            get => tabHanderWidth;
            set => SetProperty(ref tabHanderWidth, value);
        }

        public double TabTextMarginWidth
        {
            get => tabTextMarginWidth;
            set => SetProperty(ref tabTextMarginWidth, value);
        }

        /// <summary>标签页的关闭按钮；首页没有</summary>
        public DelegateCommand CloseCommand => closeCommand ?? (closeCommand = new DelegateCommand(() =>
        {
            if (!IsHomeStyle)
            {
                PageItemClosed?.Invoke(this);
            }
        }));

        public event Action<PageItemData> PageItemClosed;
    }
}
