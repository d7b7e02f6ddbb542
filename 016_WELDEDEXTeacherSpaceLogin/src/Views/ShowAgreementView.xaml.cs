using System;
using System.Windows;

namespace WELDEDEX.TeacherSpace.Login.Views
{
    /// <summary>
    /// A user or privacy agreement page of the portal (the caller sets Browser.Address).
    /// </summary>
    public partial class ShowAgreementView : Window
    {
        public ShowAgreementView()
        {
            InitializeComponent();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Browser.Dispose();
        }
    }
}
