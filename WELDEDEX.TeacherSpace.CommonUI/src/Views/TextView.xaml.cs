/*
 * Shows the text of the view model's file in a text block, read as UTF-8 when the control loads.
 */
using WELDEDEX.TeacherSpace.CommonUI.ViewModels;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace WELDEDEX.TeacherSpace.CommonUI.Views
{
    /// <summary>
    /// TextView.xaml 的交互逻辑
    /// </summary>
    public partial class TextView : UserControl
    {
        public TextView()
        {
            InitializeComponent();
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                TextViewModel attachmentModel = this.DataContext as TextViewModel;
                // A blank or whitespace file name shows "无数据" instead of reading anything.
                if (!string.IsNullOrWhiteSpace(attachmentModel.FileName))
                {
                    StreamReader reader = new StreamReader(attachmentModel.FileName, System.Text.Encoding.UTF8);
                    StringBuilder sb = new StringBuilder();
                    string buffer;
                    // Reads line by line and re-appends each line with AppendLine, so line endings
                    // become Environment.NewLine and the text ends with one.
                    while ((buffer = reader.ReadLine()) != null)
                    {
                        sb.AppendLine(buffer.ToString());
                    }
                    this.txtBlockOutpuMessage.Text = sb.ToString();
                    reader.Close();
                }
                else
                {
                    txtBlockOutpuMessage.Text = "无数据";
                }
            }
            catch (IOException ex)
            {
                txtBlockOutpuMessage.Text = ex.Message;
            }
        }
    }
}
