/*
 * 期刊书架以其搜索框中输入的关键词打开的模态搜索窗口，
 * 在可编辑框中显示该关键词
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
