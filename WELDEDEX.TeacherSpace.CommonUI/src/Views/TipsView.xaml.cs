/*
 * A modal message dialog. The constructors make sure a TipsViewModel is the DataContext, creating
 * one only when the XAML did not supply it. ShowMessage fills the view model with title, text and
 * dialog type, lets an optional callback adjust it, and shows the window modally with an owner
 * through WindowHelper. The Yes and No buttons set DialogResult, so ShowMessage returns true only
 * for Yes. A window closed any other way gives null, which becomes false. SShowMessage creates a
 * new window for each call.
 */
using WELDEDEX.TeacherSpace.CommonUI.ViewModels;
using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.Common.HelperCommon;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WELDEDEX.TeacherSpace.CommonUI.Views
{
    /// <summary>
    /// TipsView.xaml 的交互逻辑
    /// </summary>
    public partial class TipsView : Window
    {
        public TipsViewModel ViewModel
        {
            get
            {
                return DataContext as TipsViewModel;
            }
            set
            {
            }
        }
        public TipsView()
        {
            TipsViewImp();
        }

        public TipsView(string message, string code = "")
        {
            TipsViewImp();
            // SetMessage is skipped when DataContext is not a TipsViewModel.
            ViewModel?.SetMessage(message, code);
        }
        private void TipsViewImp()
        {
            InitializeComponent();
            if (this.DataContext == null)
            {
                this.DataContext = new TipsViewModel();
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void buttonNo_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a modally shown window but throws when the window was
            // not opened with ShowDialog. The catch then simply closes it.
            try
            {
                DialogResult = false;
            }
            catch (Exception ex)
            {
                this.Close();
            }
        }

        private void buttonYes_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DialogResult = true;
            }
            catch (Exception ex)
            {
                this.Close();
            }
        }

        public bool ShowMessage(string title = "提示", string info = "", EDialogType eDialogType = EDialogType.Info)
        {
            return ShowMessage(title, info, eDialogType, null);
        }
        /// <summary>
        /// The option callback runs after the defaults are applied, so anything it changes
        /// overrides title, info and type.
        /// </summary>
        public bool ShowMessage(string title = "提示", string info = "", EDialogType eDialogType = EDialogType.Info, Action<TipsViewModel> option = null)
        {
            ViewModel.TipsViewModelImp(title, info, eDialogType);
            if (option != null)
            {
                option(ViewModel);
            }
            var ret = WindowHelper.ShowDialogWithOwner(this, true);
            // A null result, such as the window being closed without a button, is reported as
            // false.
            return ret.GetValueOrDefault();
        }

        public static bool SShowMessage(string title = "提示", string info = "", EDialogType eDialogType = EDialogType.Info, Action<TipsViewModel> option = null)
        {
            var dlg = new TipsView();
            return dlg.ShowMessage(title, info, eDialogType, option);
        }

    }
}
