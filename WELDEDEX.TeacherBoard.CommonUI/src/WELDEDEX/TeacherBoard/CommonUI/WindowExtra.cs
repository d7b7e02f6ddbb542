/*
 * An attached IsUseMatte property that gives an ownerless window a full-screen backdrop. Setting
 * it on a Window hooks Loaded and Unloaded. On load, a maximised topmost MatteWindow is shown and
 * becomes the window's owner, and on unload that matte is closed.
 */
using System.Windows;
using WELDEDEX.TeacherBoard.CommonUI.Views;

namespace WELDEDEX.TeacherBoard.CommonUI
{
    public  class WindowExtra : DependencyObject
    {
        public static bool GetIsUseMatte(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsUseMatteProperty);
        }

        public static void SetIsUseMatte(DependencyObject obj, bool value)
        {
            obj.SetValue(IsUseMatteProperty, value);
        }
        public static DependencyProperty IsUseMatteProperty = DependencyProperty
            .RegisterAttached("IsUseMatte", typeof(bool), typeof(WindowExtra), new PropertyMetadata(false,new PropertyChangedCallback(OnUseMatteChanged)));

        /// <summary>
        /// 使用遮罩层
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        public static void OnUseMatteChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Window window = d as Window;
            if(window!=null)
            {
                // Removing each handler before adding it keeps a single subscription however often
                // the property changes.
                window.Loaded -= CurWnd_Loaded;
                if ((bool)e.NewValue)
                {
                    window.Loaded += CurWnd_Loaded;
                }
                window.Unloaded -= CurWnd_Unloaded;
                window.Unloaded += CurWnd_Unloaded;
            }
        }

        private static void CurWnd_Loaded(object sender, RoutedEventArgs e)
        {
            Window window = sender as Window;
            if(window!=null)
            {
                if(window.Owner==null)
                {
                    MatteWindow mWindow = new MatteWindow();
                    mWindow.WindowState = WindowState.Maximized;
                    mWindow.Topmost = true;
                    mWindow.Show();
                    // Making the matte the owner keeps the window above it even though the matte
                    // is topmost; windows that already have an owner get no matte.
                    window.Owner = mWindow;
                }
            }
        }

        private static void CurWnd_Unloaded(object sender, RoutedEventArgs e)
        {
            Window window = sender as Window;
            if (window != null)
            {
                // Only an owner that is a MatteWindow is closed, so a window with its own owner
                // leaves that owner open.
                MatteWindow matte = window.Owner as MatteWindow;
                if(matte!=null)
                {
                    matte.Close();
                }
            }
        }
    }
}
