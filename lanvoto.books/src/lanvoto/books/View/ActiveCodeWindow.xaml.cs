/*
 * Code-behind for a dialog holding a code text box. The activate button rejects a blank entry with
 * an error box and returns focus to the box, and the cancel button closes the window.
 */
using lanvoto.utility;
using lanvoto.utility.View;
using System;
using System.Windows;
using System.Windows.Controls;

namespace lanvoto.books.View
{
    /// <summary>
    /// ActiveCodeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ActiveCodeWindow : Window
    {
        public String TextBookId { get; set; }

        public ActiveCodeWindow()
        {
            InitializeComponent();
        }

        private void btn_active_Click(object sender, RoutedEventArgs e)
        {
            String activeCode = tb_code.Text.Trim();
            // The text is trimmed first, so input made only of spaces counts as empty.
            if (String.IsNullOrWhiteSpace(activeCode))
            {
                ShowMessage.ErrorBoxCustom("序列号为空，请重新输入！");
                tb_code.Focus();

                return;
            }

            return;
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void tb_code_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
    }
}
