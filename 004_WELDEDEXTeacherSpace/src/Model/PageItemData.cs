using System;
using System.Windows;
using Prism.Commands;
using Prism.Mvvm;

namespace WELDEDEX.TeacherSpace.Model
{
    /// <summary>
    /// One tab of the main window: the home page or a page the web opened in a new window.
    /// </summary>
    public class PageItemData : BindableBase
    {
        private string title;
        private bool showLine;
        private double tabHanderWidth = 130;
        private double tabTextMarginWidth = 16;
        private DelegateCommand closeCommand;
        private object childView;

        /// <summary>Key of the tab (the page address); a page already open is selected instead of opened again.</summary>
        public string Id { get; set; }

        public object Tag { get; set; }

        /// <summary>The page's view (kept as object, so the tab bookkeeping loads where WPF does not).</summary>
        public UIElement ChildView
        {
            get => (UIElement)childView;
            set => childView = value;
        }

        /// <summary>The home tab: fixed width, never closed.</summary>
        public bool IsHomeStyle { get; set; }

        /// <summary>The title is set by the shell and not taken from the page's title.</summary>
        public bool IsSelfTitle { get; set; }

        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        /// <summary>Separator line after the tab (hidden beside the selected tab).</summary>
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

        /// <summary>Close button of the tab; the home tab has none.</summary>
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
