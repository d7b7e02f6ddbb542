/*
 * CheckFormIsOpen tells whether an open window has the given Name.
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
                if (w.Name != null && w.Name == asFormName)
                {
                    ret = true;
                    break;
                }
            }
            return ret;
        }
    }
}
