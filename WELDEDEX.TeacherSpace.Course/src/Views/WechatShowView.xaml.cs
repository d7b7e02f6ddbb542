/*
 * Code-behind for a user control with two QR codes. Clicking either one builds a tracking message
 * for a named event key through DataManager and sends it with a new BigDataService instance.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using WELDEDEX.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.Common.Extentions;
using WELDEDEX.TeacherSpace.Core.Model;

namespace WELDEDEX.TeacherSpace.Course.Views
{
    /// <summary>
    /// WechatShowView.xaml 的交互逻辑
    /// </summary>
    public partial class WechatShowView : UserControl
    {
        public WechatShowView()
        {
            InitializeComponent();
        }


      

        /// <summary>
        /// 点击公众号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void serviceQRCode_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //点击服务号
            var message = DataManager.Instance.GetMessageInfo("teacher_click_sidebar_officialservice");
            // The returned value is discarded and not awaited, so the handler does not wait on the
            // send.
            new BigDataService().SendMessageAsync(message);
        }

        /// <summary>
        /// 点击订阅号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void subscriptionQRCode_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //点击订阅号
            var message = DataManager.Instance.GetMessageInfo("teacher_click_sidebar_officialsubscription");
            // Works like the service-code handler, differing only in the event key passed to
            // GetMessageInfo.
            new BigDataService().SendMessageAsync(message);
        }
    }
}
