/*
 * Asks how closing the app should behave and stores the answer. On load the two radio buttons are
 * preselected from the stored CloseQuit option. OK writes the checkbox and radio choice back to
 * the options, saves them, closes the window and raises NotifyHandler; Cancel closes without
 * saving or notifying.
 */
using Prism.Commands;
using System;
using System.Windows;
using System.Windows.Controls;
using WELDEDEX.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.CommonUI.Event;
using WELDEDEX.TeacherSpace.Core;
using WELDEDEX.TeacherSpace.Model;

namespace WELDEDEX.TeacherSpace.Views
{
    /// <summary>
    /// QuiteDialog.xaml 的交互逻辑
    /// </summary>
    public partial class QuiteDialog : Window
    {
        /// <summary>
        /// Raised only from the OK handler, after Close, with a SetConfig as the argument.
        /// </summary>
        public event EventHandler<object> NotifyHandler;
        public QuiteDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 取消按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_CancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// 确认按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_OKClick(object sender, RoutedEventArgs e)
        {
            var options = DataManager.Instance.LoadOptions();

            options.Normal.Remember = CbSave.IsChecked ?? false;
            // An unset radio button counts as true here, so CloseQuit defaults to quitting.
            options.Normal.CloseQuit = Rbclose.IsChecked ??true;

            DataManager.Instance.SaveOptions();

            Close();
            SetConfig setConfig = new SetConfig()
            {
                vbnoclose = VbNoClose.IsChecked,
                save = CbSave.IsChecked ?? false
            };
            NotifyHandler?.Invoke(this,setConfig);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var options = DataManager.Instance.LoadOptions();

            // The buttons get opposite values, so exactly one of them starts checked.
            VbNoClose.IsChecked = !(options.Normal.CloseQuit);
            Rbclose.IsChecked = options.Normal.CloseQuit;
        }
    }
}
