using Newtonsoft.Json;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;

namespace lanvoto.core.View.Windows
{
    /// <summary>
    /// 把选中的资源分享至校本：向 skUrl 提交 {uid, xdid, resourceids}（JSON），成功时以 "ok" 触发 ShareResourceEvent
    /// </summary>
    public partial class ShareResourcesWin : Window
    {
        private readonly MyResourceParamter mParamter;
        private List<UserResourceModel> mUserReses = new List<UserResourceModel>();

        public event Action<string> ShareResourceEvent;

        public ShareResourcesWin(MyResourceParamter paramter)
        {
            InitializeComponent();
            mParamter = paramter;
        }

        /// <summary>
        /// 要分享的资源
        /// </summary>
        public void FlushResInfo(List<UserResourceModel> userReses)
        {
            mUserReses = userReses ?? new List<UserResourceModel>();
            lstRes.ItemsSource = mUserReses;
        }

        private void btnShare_Click(object sender, RoutedEventArgs e)
        {
            if (mUserReses.Count == 0 || string.IsNullOrEmpty(mParamter?.skUrl))
            {
                return;
            }
            string body = JsonConvert.SerializeObject(new
            {
                uid = mParamter.uid,
                xdid = mParamter.XdId,
                resourceids = mUserReses.Select(o => o.resourceid).ToList()
            });
            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    client.UploadString(mParamter.skUrl, body);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex);
                CustomMessageBox.Info("分享失败，请检查网络", owner: this);
                return;
            }
            ShareResourceEvent?.Invoke("ok");
            DialogResult = true;
        }
    }
}
