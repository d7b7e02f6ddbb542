/*
 * Window that satisfies Prism's IDialogWindow, so the dialog service can host dialog content in it
 * and store the outcome in Result.
 */
using System.Windows;
using System.Windows.Controls;
using Prism.Services.Dialogs;

namespace WELDEDEX.TeacherSpace.CommonUI.Views
{
    /// <summary>
    /// BaseWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DialogWindow : Window,IDialogWindow
    {
        public DialogWindow()
        {
            InitializeComponent();            
        }

        public IDialogResult Result { get; set; }

        /// <summary>
        /// Explicit implementation forwards the interface's Close to Window.Close.
        /// </summary>
        void IDialogWindow.Close()
        {
            this.Close();
        }
    }
}
