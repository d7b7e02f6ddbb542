/*
 * Backs a navigation bar for stepping through pages and animations. It keeps the page list, the
 * current selection and a page counter text, and owns a popup NavPageWindow that shows the list.
 * The previous and next animation commands publish PreAniEvent and NextAniEvent through the event
 * aggregator. Outside code supplies the list through SetPageInfo and the position through
 * UpdatePageInfo. Both suppress SelectedChanged while they write, so only selections made through
 * the binding are reported. The popup is resolved once from the container, and the shown code only
 * hides it, never closes it.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using WELDEDEX.TeacherSpace.CommonUI.Event;
using WELDEDEX.TeacherSpace.CommonUI.Views;

namespace WELDEDEX.TeacherSpace.CommonUI.ViewModels
{
    public class NavWindowViewModel : BindableBase
    {
        private IEventAggregator _eventor;
        private IContainerExtension _container;

        private NavPageWindow _navPageWindow;

        public NavWindowViewModel(IEventAggregator eventor,
            IContainerExtension container)
        {
            // Counter text shown until the first UpdatePageInfo call replaces it.
            this.PageInfo = "1/15";
            _eventor = eventor;
            _container = container;
        }

        /// <summary>
        /// Starts true, so SelectedChanged stays silent until SetPageInfo or UpdatePageInfo first
        /// sets it to false.
        /// </summary>
        bool NotNotify = true;
        private int selectedIndex;
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                // While notification is enabled, SelectedChanged fires on every assignment,
                // including one that repeats the current value, because the result of SetProperty
                // is not checked.
                SetProperty(ref selectedIndex, value);

                if (!NotNotify)
                {
                    SelectedChanged?.Invoke(value);
                }
            }
        }

        public event Action<int> SelectedChanged;

        /// <summary>
        /// 窗口
        /// </summary>
        public Window Wnd { get; set; }


        private ObservableCollection<string> items = new ObservableCollection<string>();

        public ObservableCollection<string> Items
        {
            get { return items; }
            set
            {
                SetProperty(ref items, value);
            }
        }

        private string pageInfo;

        public string PageInfo
        {
            get { return pageInfo; }
            set
            {
                SetProperty(ref pageInfo, value);

            }
        }


        #region 显示
        private DelegateCommand<object> loadedCommand;
        /// <summary>
        /// 页面显示命令
        /// </summary>
        public DelegateCommand<object> LoadedCommand
        {
            get
            {
                if (loadedCommand == null)
                    loadedCommand = new DelegateCommand<object>(new Action<object>(ExecuteLoadedCommand));

                return loadedCommand;
            }
        }
        private void ExecuteLoadedCommand(object data)
        {
            // Expects the RoutedEventArgs of a Window's Loaded event. Any other argument leaves
            // Wnd null, and the popup then gets no owner.
            Wnd = (data as System.Windows.RoutedEventArgs)?.OriginalSource as System.Windows.Window; //获取当UI所在的窗体对象  

            // The popup is created only once. This path also sets its owner and hides it whenever
            // it loses activation.
            if (_navPageWindow == null)
            {
                _navPageWindow = _container.Resolve<NavPageWindow>();
                _navPageWindow.DataContext = this;
                _navPageWindow.Owner = Wnd;
                _navPageWindow.Deactivated += _navPageWindow_Deactivated;
            }

        }

        private void _navPageWindow_Deactivated(object sender, EventArgs e)
        {
            _navPageWindow?.Hide();
        }
        #endregion

        private void UpdatePageWindowSize(Window sender)
        {
            if (sender != null)
            {
                // Places the popup above the sender window, overlapping it by 20. For example,
                // sender.Top 800, popup ActualHeight 300 and sender.Left 100 give Top 520 and Left
                // 88. This runs after Show because ActualHeight stays 0 until WPF has laid the
                // window out.
                _navPageWindow.Top = sender.Top - _navPageWindow.ActualHeight + 20;
                _navPageWindow.Left = sender.Left - 12;
            }
        }
        private DelegateCommand preAniCommand;
        /// <summary>
        /// 上一步动画
        /// </summary>
        public DelegateCommand PreAniCommand
        {
            get
            {
                if (preAniCommand == null)
                    preAniCommand = new DelegateCommand(new Action(ExecutePreAniCommand));

                return preAniCommand;
            }
        }
        private void ExecutePreAniCommand()
        {
            _eventor.GetEvent<PreAniEvent>().Publish();
        }

        private DelegateCommand nextAniCommand;
        /// <summary>
        /// 下一步动画
        /// </summary>
        public DelegateCommand NextAniCommand
        {
            get
            {
                if (nextAniCommand == null)
                    nextAniCommand = new DelegateCommand(new Action(ExecuteNextAniCommand));

                return nextAniCommand;
            }
        }
        private void ExecuteNextAniCommand()
        {
            _eventor.GetEvent<NextAniEvent>().Publish();
        }


        private DelegateCommand<object> showPageCommand;

        /// <summary>
        /// 显示目录
        /// </summary>
        public DelegateCommand<object> ShowPageCommand
        {
            get
            {
                if (showPageCommand == null)
                    showPageCommand = new DelegateCommand<object>(new Action<object>(ExecuteShowPageCommand));

                return showPageCommand;
            }
        }

        private void ExecuteShowPageCommand(object sender)
        {
            // If the window never loaded, the popup is created here with no owner and no
            // Deactivated handler, so it is not hidden automatically when focus leaves it.
            if (_navPageWindow == null)
            {
                _navPageWindow = _container.Resolve<NavPageWindow>();
                _navPageWindow.DataContext = this;
            }
            _navPageWindow.Show();
            _navPageWindow.Activate();

            //重新布局
            UpdatePageWindowSize(sender as Window);
        }

        /// <summary>
        /// 更新页面信息
        /// </summary>
        /// <param name="selIndex"></param>
        /// <param name="totalCount"></param>
        public void UpdatePageInfo(int selIndex, int totalCount)
        {
            // A total of zero or less leaves the text and the selection unchanged.
            if (totalCount <= 0)
                return;
            // Shows a 1-based position: selIndex 2 of 15 gives "3/15". The text is updated even
            // when selIndex falls outside Items.
            string pageinfo = string.Format("{0}/{1}", selIndex + 1, totalCount);
            this.PageInfo = pageinfo;
            if (selIndex >= 0 && selIndex < items.Count)
            {
                // Suppressing notification here keeps programmatic moves from being reported as
                // user selections through SelectedChanged.
                NotNotify = true;
                this.SelectedIndex = selIndex;
                NotNotify = false;
            }
        }


        /// <summary>
        /// Replaces the list with notification suppressed, so selection writes that a bound list
        /// makes while its items change are not reported. SelectedChanged is enabled again
        /// afterwards.
        /// </summary>
        public void SetPageInfo(List<string> items)
        {
            NotNotify = true;
            Items.Clear();
            Items.AddRange(items);
            NotNotify = false;
        }
    }
}
