/*
 * Shows a message box with the Name of each open window whose Name is not null; CheckFormIsOpen
 * returns ret, which stays false.
 */
namespace IxneRix.utils
{
    public class WindowUtils
    {
        public static bool CheckFormIsOpen(string asFormName)
        {
            bool ret = false;
            foreach (System.Windows.Window w in System.Windows.Application.Current.Windows)
            {
                if (w.Name != null)
                {
                    System.Windows.MessageBox.Show(w.Name);
                }
            }
            return ret;
        }
    }
}
