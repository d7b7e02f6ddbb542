using System.Windows;

namespace lanvoto.reader.View
{
    /// <summary>
    /// Asks for the name of a resource being saved (screenshot, GGB drawing, copy of a resource, rename);
    /// DialogResult true with TitleName set when confirmed with a name that is not empty.
    /// </summary>
    public partial class TextbookCaptureTitle : Window
    {
        public TextbookCaptureTitle()
        {
            InitializeComponent();
        }

        public string TitleName
        {
            get { return txtTitle.Text.Trim(); }
            set
            {
                txtTitle.Text = value ?? string.Empty;
                txtTitle.SelectAll();
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(TitleName))
            {
                lblInfo.Text = "名称不能为空";
                return;
            }
            DialogResult = true;
        }
    }
}
