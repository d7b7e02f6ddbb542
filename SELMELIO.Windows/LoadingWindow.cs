using System;
using System.Threading.Tasks;
using System.Windows;

namespace SELMELIO.Windows
{
    /// <summary>模态“加载中”窗口：在后台执行任务，成功时以 DialogResult true 关闭（ResultVal），失败时为 false（Error）</summary>
    public class LoadingWindow : Window
    {
        private Func<object> mWork;

        public object ResultVal { get; private set; }

        public Exception Error { get; private set; }

        public LoadingWindow()
        {
            Width = 200;
            Height = 80;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            Content = "加载中...";
            Loaded += OnLoaded;
        }

        public void Init(Window owner, Func<object> work)
        {
            if (owner != null && owner != this && owner.IsLoaded)
            {
                Owner = owner;
            }
            mWork = work;
        }

        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                ResultVal = await Task.Run(mWork);
            }
            catch (Exception ex)
            {
                Error = ex;
            }
            DialogResult = Error == null;
        }
    }
}
