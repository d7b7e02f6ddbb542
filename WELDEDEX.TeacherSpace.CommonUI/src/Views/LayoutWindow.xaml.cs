/*
 * Adapts a WPF window to Prism's IDialogWindow so it can host dialog content inside its own
 * layout. The constructor keeps the layout built from XAML. On Loaded, whatever Content holds by
 * then is moved into the inner `container`, and the saved layout is put back. The explicit
 * interface members pass Close, Show, ShowDialog, Owner, DataContext, Style and the
 * Loaded/Closed/Closing events straight to the matching Window members.
 */
using Prism.Services.Dialogs;
using WELDEDEX.TeacherSpace.CommonUI.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WELDEDEX.TeacherSpace.CommonUI.Views
{
    /// <summary>
    /// LayoutWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LayoutWindow : IDialogWindow
    {
        private object oldContent;

        public LayoutWindow()
        {
            InitializeComponent();
            // Saves the XAML-built layout before anything can replace Content, so Window_Loaded
            // can restore it later.
            oldContent = Content;
        }

        /// <summary>
        /// Relies on Content having been replaced between construction and Loaded, for example by a
        /// dialog service assigning the view. The new content is nested in `container`, and the
        /// outer layout around it is kept.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var view = Content;
            Content = oldContent;
            container.Content = view;
        }
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove only works while the left button is held, so it is called only in the
            // Pressed state.
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
        /// <summary>
        /// Holds the dialog result for IDialogWindow callers. Nothing in this class sets it.
        /// </summary>
        public IDialogResult Result { get; set; }

      

        void IDialogWindow.Close()
        {
           Close();
        }

        Window IDialogWindow.Owner { get => Owner; set => Owner = value; }

        void IDialogWindow.Show()
        {
            Show();
        }

        bool? IDialogWindow.ShowDialog()
        {
            return ShowDialog();
        }

        object IDialogWindow.DataContext { get => DataContext; set => DataContext = value; }
        event RoutedEventHandler IDialogWindow.Loaded
        {
            add
            {
               Loaded += value;
            }

            remove
            {
               Loaded -= value;
            }
        }
        event EventHandler IDialogWindow.Closed
        {
            add
            {
                this.Closed += value;
            }

            remove
            {
                this.Closed -= value;
            }
        }
        event System.ComponentModel.CancelEventHandler IDialogWindow.Closing
        {
            add
            {
                this.Closing += value;
            }

            remove
            {
                this.Closing -= value;
            }
        }
        Style IDialogWindow.Style { get => Style; set => Style = value; }
        
    }
}
