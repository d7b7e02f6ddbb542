/*
 * Lets a user pick the production or test environment, enter a client ID, user name and order
 * number, and log in. Login initializes the SDK context against the chosen base URL and posts the
 * client and user IDs to the matching authorization endpoint. On the accepted status it raises
 * OnLoginClick with the returned login data, then swaps the login area for the logout button;
 * logout raises OnLogoutClick and swaps them back. The two URL fields always change together and
 * start at the production values.
 */
using Newtonsoft.Json;
using lanvoto.sdkContext;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace IxneRix
{
    /// <summary>
    /// LoginControl.xaml 的交互逻辑
    /// </summary>
    public partial class LoginControl : UserControl
    {
        internal event EventHandler<DemoLoginEventArgs> OnLoginClick;
        internal event EventHandler<DemoLoginEventArgs> OnLogoutClick;
        string url = "https://platform.example/jxw-sdk-web/saas";
        string demoLoginUrl = "https://platform.example/jxw-sdk-web/saas/auth/authorizeCode.json";

        public LoginControl()
        {
            InitializeComponent();
            // Both radio buttons share one handler, which chooses the environment by control name.
            envprod.Checked += radio_Checked;
            envtest.Checked += radio_Checked;
            envprod.Unchecked += radio_Unchecked;
            envtest.Unchecked += radio_Unchecked;
        }



        private void radio_Unchecked(object sender, RoutedEventArgs e)
        {
            RadioButton radio = sender as RadioButton;
            if (radio == null) return;
        }

        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radio = sender as RadioButton;
            if (radio == null) return;
            if (radio.Name == "envprod")
            {
                url = "https://platform.example/jxw-sdk-web/saas";
                demoLoginUrl = "https://platform.example/jxw-sdk-web/saas/auth/authorizeCode.json";
            }

            if (radio.Name == "envtest")
            {
                url = "https://test.platform.example/jxw-sdk-web/saas";
                demoLoginUrl = "https://test.platform.example/jxw-sdk-web/saas/auth/authorizeCode.json";
            }
        }

        private void btnLogout_Click(object sender, RoutedEventArgs e)
        {
            // Raised with a null sender and null args, so handlers must not read either.
            OnLogoutClick?.Invoke(null, null);
            loginArea.Visibility = Visibility.Visible;
            btnLogout.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// 登录
        /// </summary>
        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                // The third argument is true when the OS is older than Windows 10. The SDK gets
                // the base URL, while the request below goes to the login URL.
                SDKContext.Instance.Init(url, txtClientId.Text,
                SELMELIO.OsInfo.OsExtensions.IsLessThan(Environment.OSVersion, SELMELIO.OsInfo.OsVersion.Windows10),
                "161");
                Dictionary<string, string> paramDic = new Dictionary<string, string>();
                paramDic["client_id"] = txtClientId.Text;
                paramDic["user_id"] = txtName.Text;
                // Written to the shared static before the request, so it keeps the entered order
                // number even when login fails.
                AppConstants.ORDER_NO = txtOrderId.Text;

                string paramJson = SELMELIO.SelvaRa.Common.HttpHelper.HttpPost(demoLoginUrl, paramDic, 300000, "");

                DemoResultModel resultModel = JsonConvert.DeserializeObject<DemoResultModel>(paramJson);
                // Only the status "500110" counts as success. A null result shows empty brackets.
                if (resultModel == null || resultModel.State != "500110")
                {
                    MessageBox.Show("登录失败.[" + resultModel?.State + "]");
                    return;
                }
                OnLoginClick?.Invoke(this, new DemoLoginEventArgs()
                {
                    LoginData = resultModel.LoginData
                });

                loginArea.Visibility = Visibility.Collapsed;
                btnLogout.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                // Shows the full exception text, stack trace included, and then logs it.
                MessageBox.Show(ex.ToString());
                SELMELIO.Logs.LogHelper.Instance.Error(ex);
            }
        }

        /// <summary>
        /// 加密
        /// </summary>
        private string PasswordBase64Encode(string password)
        {
            // Returns the UTF-8 bytes as base64, so "ab" becomes "YWI=", and falls back to the raw
            // text if encoding throws. A null password throws at GetBytes, before the try.
            string pwdBase64Encode = string.Empty;
            byte[] input = Encoding.UTF8.GetBytes(password);
            try
            {
                pwdBase64Encode = Convert.ToBase64String(input);
            }
            catch
            {
                pwdBase64Encode = password;
            }
            return pwdBase64Encode;
        }

        private void txtName_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
    }
}
