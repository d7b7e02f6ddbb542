using System;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace lanvoto.reader.View.UserControls
{
    /// <summary>
    /// Review counts of one page (DataContext: AuditNQResDetail); a click on the count of unchecked (0)
    /// or in-review (2) resources calls ClickViewResWithState with the clicked Run and that state.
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
