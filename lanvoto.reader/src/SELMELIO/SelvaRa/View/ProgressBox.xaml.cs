/*
 * A modal progress window whose Progress and MaxNum dependency properties drive its display, with
 * MaxNum defaulting to 100. Its cancel button resets Progress to 0, raises CancelEvent for the
 * owner, then closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SELMELIO.Windows;

namespace SELMELIO.SelvaRa.View
{
    public partial class ProgressBox : Window
    {
        public static readonly DependencyProperty ProgressProperty = 
            DependencyProperty.Register("Progress", typeof(double), typeof(ProgressBox), new PropertyMetadata(0.0));
        public static readonly DependencyProperty MaxNumProperty =
            DependencyProperty.Register("MaxNum", typeof(double), typeof(ProgressBox), new PropertyMetadata(100.0));

        public event Action CancelEvent;
        public double Progress
        {
            get { return (double)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }
        public double MaxNum
        {
            get { return (double)GetValue(MaxNumProperty); }
            set { SetValue(MaxNumProperty, value); }
        }

        public ProgressBox()
        {
            InitializeComponent();
            // Centres the window over whatever window is set as its Owner.
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        private void btncancel_Click(object sender, RoutedEventArgs e)
        {
            CancelInvoke();
        }

        private void CancelInvoke()
        {
            Progress = 0;
            // CancelEvent fires before Close, so the owner handles cancellation before its own
            // Closed handler for this box runs.
            if (CancelEvent != null)
                CancelEvent();
            this.Close();
        }

        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }
    }

}
