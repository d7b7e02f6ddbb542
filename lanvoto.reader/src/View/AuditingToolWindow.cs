/*
 * Presents three audit actions for the object described by AuditingModel, which the caller fills
 * in before showing the window. A button's Tag picks the action: approval is sent straight through
 * AuditingHelper.AuditingRes, while rejection and viewing hand the same model to AuditingWindow or
 * AuditListWindow, each owned by the book reader. The window closes itself before any of these
 * runs, and a click does nothing at all while ObjectId is empty.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using SELMELIO.Utilities;
using lanvoto.models;
using lanvoto.reader.Common;
using lanvoto.reader.View.Textbook;
using lanvoto.utility;
using lanvoto.utility.View;
using lanvoto.utility.Paramter;

namespace lanvoto.reader.View
{
    /// <summary>
    /// AuditingToolWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AuditingToolWindow : SDKBaseWindow
    {
        #region Property
     /// <summary>
     /// Shared with whichever follow-up window a button opens, so the State and TbId set here
     /// travel with it.
     /// </summary>
     public AuditModel AuditingModel { get; set; } = new AuditModel();
        #endregion

        #region .Ctor
        public AuditingToolWindow()
        {
            InitializeComponent();
            this.Closing += AuditingToolWindow_Closing;
        }
        #endregion

        #region Event&Methods
        private void AuditingToolWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

            

            if (string.IsNullOrEmpty(AuditingModel.ObjectId))
            {
                return;
            }

            var button = sender as Button;
            if (button == null || button.Tag == null)
            {
                return;
            }
            var tag = button.Tag.ToString();
            // Closing happens before the tag is acted on, so a Tag other than "1", "0" or "2" just
            // closes the window.
            this.Close();
            if (string.IsNullOrEmpty(AuditingModel.TbId))
            {
                // Falls back to the textbook open in the reader when the caller left TbId empty.
                AuditingModel.TbId = BaseBookReader.Instance.TextbookID;
            }
            if (tag == "1")//通过
            {
                AuditingModel.State = 1;
                AuditingModel.Msg = "通过";
                AuditingHelper.AuditingRes(AuditingModel);
            }
            else if (tag == "0")//打回
            {
                AuditingModel.State = 2;
                Window w = new AuditingWindow(AuditingModel);
                w.Owner = BaseBookReader.Instance;
                w.Show();
            }
            else if (tag == "2")//查看已有问题
            {
                AuditingModel.State = 0;
                Window w = new AuditListWindow(AuditingModel);
                w.Owner = BaseBookReader.Instance;
                w.Show();
            }
         

        }

        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void icoImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a double click on the icon closes the window; a single click is ignored.
            if (e.ClickCount >= 2)
            {
                this.Close();
            }
        }

       


        private void SDKBaseWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter closes the owner window as well as this one.
                if (this.Owner != null)
                {
                    this.Owner.Close();
                }
                this.Close();
            }
        }
        #endregion
    }
}
