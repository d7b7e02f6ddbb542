using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Prism.Mvvm;
using WELDEDEX.TeacherSpace.Login.ViewModels;

namespace WELDEDEX.TeacherSpace.Login.Views
{
    /// <summary>
    /// Forgotten password by phone or e-mail code (RetrievePwdWindowModel), then the new password (ImportNewPwdView).
    /// </summary>
    public partial class RetrievePwdWindow : Window
    {
        // The locator's convention would look for RetrievePwdWindowViewModel.
        static RetrievePwdWindow()
        {
            ViewModelLocationProvider.Register<RetrievePwdWindow, RetrievePwdWindowModel>();
        }

        public RetrievePwdWindow()
        {
            InitializeComponent();
            // The key "telNumType" tells the view model that the phone tab asks.
            btnTelNext.CommandParameter = new Dictionary<string, TextBox> { { "telNumType", telNumber }, { telNumber.Name, telNumber }, { telCode.Name, telCode } };
            btnEmailNext.CommandParameter = new Dictionary<string, TextBox> { { emailNumber.Name, emailNumber }, { emailCode.Name, emailCode } };
        }
    }
}
