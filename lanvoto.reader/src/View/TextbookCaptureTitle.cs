using System.Windows;
using System.Windows.Controls;

namespace lanvoto.reader.View
{
    /// <summary>
    /// 询问截图或资源的标题：显示TitleName，点"确定"时保存输入的标题(ShowDialog返回true)，
    /// "取消"返回false；不接受空标题
    /// </summary>
    public class TextbookCaptureTitle : Window
    {
        private readonly TextBox mTitleBox = new TextBox { Margin = new Thickness(10), MaxLength = 100 };

        /// <summary>标题框上方的提示，如将复制该资源</summary>
        public readonly TextBlock lblInfo = new TextBlock { Margin = new Thickness(10, 10, 10, 0), TextWrapping = TextWrapping.Wrap };

        public string TitleName
        {
            get { return mTitleBox.Text.Trim(); }
            set { mTitleBox.Text = value; }
        }

        public TextbookCaptureTitle()
        {
            Title = "请输入标题";
            Width = 360;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;

            var ok = new Button { Content = "确定", Width = 80, Margin = new Thickness(4), IsDefault = true };
            ok.Click += (s, e) =>
            {
                if (string.IsNullOrEmpty(TitleName)) return;
                DialogResult = true;
            };
            var cancel = new Button { Content = "取消", Width = 80, Margin = new Thickness(4), IsCancel = true };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(6) };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            var root = new StackPanel();
            root.Children.Add(lblInfo);
            root.Children.Add(mTitleBox);
            root.Children.Add(buttons);
            Content = root;
            Loaded += (s, e) =>
            {
                mTitleBox.Focus();
                mTitleBox.SelectAll();
            };
        }
    }
}
