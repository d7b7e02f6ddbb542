/*
 * Loading window set topmost in its constructor, which also creates its own LoadingViewModel as
 * the data context.
 */
using System.Windows;
using System.Windows.Controls;
using WELDEDEX.TeacherSpace.CommonUI.ViewModels;

namespace WELDEDEX.TeacherSpace.CommonUI.Views
{
    /// <summary>
    /// LoadingView.xaml 的交互逻辑
    /// </summary>
    public partial class LoadingView : Window
    {
        public LoadingView()
        {
            InitializeComponent();
            this.DataContext = new LoadingViewModel();
            this.Topmost = true;
        }        

        public LoadingViewModel ViewModel
        {
            get
            {
                // Returns null if DataContext has since been replaced by an object of another
                // type.
                return this.DataContext as LoadingViewModel;
            }
            set
            {

            }
        }
    }
}
