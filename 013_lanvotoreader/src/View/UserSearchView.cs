/*
 * Modal search window that the journals shelf opens with the keyword typed in its search box;
 * it shows that keyword in an editable box.
 */
using System.Windows;
using System.Windows.Controls;

namespace lanvoto.reader
{
    public class UserSearchView : Window
    {
        public UserSearchView(string keyword)
        {
            Title = "搜索";
            Width = 480;
            Height = 600;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Content = new TextBox { Text = keyword, Margin = new Thickness(10), VerticalAlignment = VerticalAlignment.Top };
        }
    }
}
