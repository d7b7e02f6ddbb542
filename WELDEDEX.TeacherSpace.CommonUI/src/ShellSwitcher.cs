/*
 * Swaps the application's main window: the new window is shown and made MainWindow before the old
 * one closes, so WPF's default shutdown-on-last-window-close never sees zero open windows during
 * the swap.
 */
using System.Linq;
using System.Windows;

namespace WELDEDEX.TeacherSpace.CommonUI
{
    public static class ShellSwitcher
    {
        public static void Switch<TClosed, TShow>()
            where TClosed : Window
            where TShow : Window, new()
        {
            Show<TShow>();
            Closed<TClosed>();
        }

        /// <summary>
        /// A null argument creates a new T through its parameterless constructor.
        /// </summary>
        public static void Show<T>(T window = null)
            where T : Window, new()
        {
            Application.Current.MainWindow = window ?? new T();
            Application.Current.MainWindow?.Show();
        }

        public static void Closed<T>() 
            where T : Window
        {
            // Closes only the first open window of type T or a subclass; does nothing when none is
            // open.
            Application.Current.Windows.OfType<Window>()
                .FirstOrDefault(window => window is T)?.Close();
        }

        public static Window FindWindow<T>()
            where T : Window
        {
            // Returns null when no open window is of type T.
            return Application.Current.Windows.OfType<Window>()
                .FirstOrDefault(window => window is T);
        }
    }
}
