using System;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace lanvoto.reader.View.UserControls
{
    /// <summary>
    /// 一页的审核计数(DataContext：AuditNQResDetail)；点击未审核(0)或审核中(2)资源的计数时，
    /// 以所点的Run及该状态调用ClickViewResWithState
    /// </summary>
    public partial class AuditDetailUserControl : UserControl
    {
        public Action<object, int> ClickViewResWithState;

        public AuditDetailUserControl()
        {
            InitializeComponent();
        }

        private void Run_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var run = sender as Run;
            if (run == null) return;
            ClickViewResWithState?.Invoke(run, int.Parse((string)run.Tag));
            e.Handled = true;
        }
    }
}
