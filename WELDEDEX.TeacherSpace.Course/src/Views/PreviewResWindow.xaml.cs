/*
 * Code-behind for a window that only loads its XAML-defined content through InitializeComponent
 * and declares no further fields, handlers or logic.
 */
using CefSharp;
using CefSharp.Wpf;
using System.Windows;
using System.Windows.Controls;
using WELDEDEX.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.CommonUI;
using WELDEDEX.TeacherSpace.Core.Model;

namespace WELDEDEX.TeacherSpace.Course.Views
{
    /// <summary>
    /// PreviewResWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PreviewResWindow : Window
    {
        public PreviewResWindow()
        {
            InitializeComponent();
        }
    }
}
