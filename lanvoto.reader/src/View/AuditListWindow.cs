/*
 * Shows the audit log entries already recorded for one audited object and lets the user open their
 * attached images. The constructor that takes an AuditModel must supply AuditingModel before the
 * window loads. The Loaded handler reads its ObjectType, ObjectId and PageNum to build a form
 * body, posts it on a background task, and turns each returned log item into an AuditModel. Those
 * entries are added to AuditModels, the collection bound to auditList, on the UI thread. Clicking
 * an image then opens every image of the same entry, or only the clicked one, in a local HTML
 * player page.
 */
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.Paramter;
using lanvoto.models;
using lanvoto.reader.Common;
using lanvoto.reader.View.Textbook;
using lanvoto.utility;
using lanvoto.utility.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.Utilities;

namespace lanvoto.reader.View
{
    /// <summary>
    /// AuditListWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AuditListWindow : SDKBaseWindow
    {
        /// <summary>
        /// Object whose audit history is listed; its Id is also sent as resId whenever images are
        /// opened.
        /// </summary>
        private AuditModel AuditingModel
        {
            get;
            set;
        }

        /// <summary>
        /// Bound to auditList in the Loaded handler and only changed through the dispatcher, so the
        /// bound list sees every change on the UI thread.
        /// </summary>
        private ObservableCollection<AuditModel> AuditModels
        {
            get;
            set;
        } = new ObservableCollection<AuditModel>();

        public  AuditListWindow()
        {
            InitializeComponent();
            Loaded += AuditingWindow_Loaded;
        }

        /// <summary>
        /// Chains to the parameterless constructor, so InitializeComponent runs and the Loaded
        /// handler is attached before the model is stored.
        /// </summary>
        public  AuditListWindow(AuditModel auditingModel)
            : this()
        {
            AuditingModel = auditingModel;
        }

        /// <summary>
        /// Lets the title area drag the window; DragMove is only called while the left button is
        /// down, as WPF requires.
        /// </summary>
        private void gridTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void AuditingWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Binds the collection before the request starts, so entries appear one at a time as
            // the background loop queues them.
            auditList.ItemsSource = AuditModels;
            // Appends an image entry with an empty URL and the add-image visibility set to the
            // model's local image list.
            AuditingModel.ImageFileLocalPaths.Add(new AuditImageModel() { ImageFileFullUrl = "", AddImageVisibility = Visibility.Visible });

            // The HTTP call and JSON parsing run off the UI thread; each failure path returns or
            // logs without touching the window.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string strHost =
                                string.Format("{0}{1}",
                                            WebApiConstants.AuditHost,
                                            WebApiConstants.REVIEW_LOG_LIST);

                    Dictionary<string, string> body = new Dictionary<string, string>();

                    // Any ObjectType other than 0 to 4 matches no case, so the body then holds
                    // only terminal_type.
                    switch (AuditingModel.ObjectType)
                    {
                        case 0:
                        case 2:
                            {
                                body.Add("res_id", AuditingModel.ObjectId);
                                // Type 0 is sent as res_type 0 and type 2 as res_type 1; both use
                                // about_type 2.
                                body.Add("res_type", AuditingModel.ObjectType == 0 ? "0" : "1");
                                body.Add("about_type", "2");
                                break;
                            }
                        case 1:
                            {
                                body.Add("tb_id", AuditingModel.ObjectId);
                                // The page number is sent as its decimal text, e.g. 12 becomes
                                // "12".
                                body.Add("page", AuditingModel.PageNum.ToString() + "");
                                body.Add("about_type", "1");
                                break;
                            }
                        case 3:
                            {
                                body.Add("tb_id", AuditingModel.ObjectId);
                                body.Add("about_type", "3");
                                break;
                            }
                        case 4:
                            {
                                body.Add("res_id", AuditingModel.ObjectId);
                                body.Add("res_type", "2");
                                body.Add("about_type", "2");
                                break;
                            }
                    }


                    body.Add("terminal_type", "0");

                    // Posts the form fields to the joined host and path; an empty result is
                    // treated as no response and ends the load silently.
                    var strResult = SELMELIO.SelvaRa.Common.HttpHelper.HttpPost(strHost, body, null, lanvoto.utility.Paramter.SecurityConst.SecurityKey);
                    if (string.IsNullOrEmpty(strResult))
                    {
                        //接口未响应或请求报错
                        return;
                    }
                    var qUserListRoot = JsonHelper.Instance.JsonsDeserialize<QuestionLogListRoot>(strResult);

                    // A missing root or a result code other than AuditingHelper.SUCCESS_CODE is
                    // logged together with the raw response, and the load ends.
                    if (qUserListRoot == null || qUserListRoot._APP_RESULT_OPT_CODE != AuditingHelper.SUCCESS_CODE)
                    {
                        //请求失败
                        LogHelper.Instance.Error("请求出错" + strResult);
                        return;
                    }
                    if (qUserListRoot.log_list == null)
                    {
                        return;
                    }
                    foreach (var item in qUserListRoot.log_list)
                    {
                        // Each log item is copied field by field into a new AuditModel; the item's
                        // QuestionId becomes the entry Id.
                        var tmpNode = new AuditModel();
                        tmpNode.Id = item.QuestionId;
                        tmpNode.AuditUserId = item.AgentId;
                        tmpNode.AuditUserName = item.CreateUserName;
                        tmpNode.AuditContent = item.QuestionResume;
                        tmpNode.State = item.State;
                        tmpNode.StateText = item.StateText;
                        tmpNode.CreateTime = item.CreateTime;
                        tmpNode.ReviewResultName = item.ReviewResultName;
                        if (!string.IsNullOrEmpty(item.AttachFilePath))
                        {
                            // Attachment paths form a comma list and empty pieces are dropped, so
                            // "a.png,,b.png" yields two images, each turned into a full URL by
                            // GetResUrl.
                            foreach (var file in item.AttachFilePath.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                            {
                                tmpNode.ImagesFullUrls.Add(new AuditImageModel(){ImageFileFullUrl = TransFileCommonHelper.GetResUrl(DeviceFlags.EPEP, file)});
                            }
                        }
                        // tmpNode is declared inside the loop, so each queued Add captures its own
                        // entry; BeginInvoke keeps the additions in loop order.
                        Dispatcher.BeginInvoke(new Action(() => { AuditModels.Add(tmpNode); }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Error(string.Format("获取已有问题失败：{0}", ex));
                }
            });
        }

        /// <summary>
        /// Opens all given URLs as one resource set. The first URL, Base64-encoded, fills the
        /// player page's host parameter, and every URL is mapped to AuditingModel.Id in the
        /// dictionary passed to OpenH5Resource3. A null or empty list opens nothing.
        /// </summary>
        private void OpenImage(List<string> urls)
        {
            if (urls == null || urls.Count == 0)
            {
                return;
            }
            string extendparams = System.IO.Path.Combine(SELMELIO.ZaldeNix.SdkConstants.SdkThirdlibDirectory,
                                    SELMELIO.ZaldeNix.SdkConstants.ThirdLibBase, "player\\hls_new.html");

            var firstUrl = EncodeBase64UTF8(urls[0]);
            string newUrl = extendparams + "?resType=3&host=" + firstUrl + "&resId=" + AuditingModel.Id +
                            "&lantevan_userid=" + CommonParamter.Instance.LoginUserId + "&lantevan_accesstoken=" + CommonParamter.Instance.AccToken.Token;

            Dictionary<string, string> resIds = new Dictionary<string, string>();

            foreach (var item in urls)
            {
                resIds.Add(item,AuditingModel.Id);
            }


            BaseBookReader.Instance.mBookResHelper.OpenH5Resource3("file:///" + newUrl,
                                resIds, this);
        }

        /// <summary>
        /// Single-URL form of OpenImage, used when the clicked image belongs to no listed entry; an
        /// empty URL opens nothing.
        /// </summary>
        private void OpenImage(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            string extendparams = System.IO.Path.Combine(SELMELIO.ZaldeNix.SdkConstants.SdkThirdlibDirectory,
                                    SELMELIO.ZaldeNix.SdkConstants.ThirdLibBase, "player\\hls_new.html");

            var firstUrl = EncodeBase64UTF8(url);
            string newUrl = extendparams + "?resType=3&host=" + firstUrl + "&resId=" + AuditingModel.Id +
                            "&lantevan_userid=" + CommonParamter.Instance.LoginUserId + "&lantevan_accesstoken=" + CommonParamter.Instance.AccToken.Token;

            Dictionary<string, string> resIds = new Dictionary<string,string>();
            resIds.Add(url, AuditingModel.Id);

            BaseBookReader.Instance.mBookResHelper.OpenH5Resource3("file:///" + newUrl,
                                resIds, this);
        }

        /// <summary>
        /// Brings this window to the front on the UI thread and removes itself from CloseExMehtod,
        /// so one subscription activates the window only once.
        /// </summary>
        private void ReActiveWindow()
        {

            Dispatcher.BeginInvoke(new Action(() =>
            {
                this.Activate();
                BaseBookReader.Instance.mBookResHelper.CloseExMehtod -= ReActiveWindow;
            }));
            //激活当前窗体
        }


        /// <summary>
        /// Encodes the text as UTF-8 and then as Base64. For example, "ab" gives bytes 0x61 0x62
        /// and the result "YWI=". If the conversion throws, the unencoded text is returned instead.
        /// </summary>
        protected static string EncodeBase64UTF8(string data)
        {
            string encode = "";
            byte[] bytes = Encoding.UTF8.GetBytes(data);
            try
            {
                encode = Convert.ToBase64String(bytes);
            }
            catch
            {
                encode = data;
            }
            return encode;
        }

        /// <summary>
        /// Images with no model or with an empty URL are ignored, which includes the empty-URL
        /// entry added in the Loaded handler.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var obj = sender as Image;
            if (obj == null || obj.DataContext == null)
            {
                return;
            }
            var imageModel = obj.DataContext as AuditImageModel;
            if (imageModel == null || string.IsNullOrEmpty(imageModel.ImageFileFullUrl))
            {
                return;
            }
            // Finds the listed entry that holds this image model. If there is one, all of its
            // image URLs are opened together in stored order; otherwise only this URL is opened.
            var parentModel = AuditModels.Where(m => m.ImagesFullUrls.Contains(imageModel)).FirstOrDefault();
            if (parentModel == null)
            {
                OpenImage(imageModel.ImageFileFullUrl);
                return;
            }
            else
            {
                List<string> list = new List<string>();
                foreach (var item in parentModel.ImagesFullUrls)
                {
                    list.Add(item.ImageFileFullUrl);
                }
                OpenImage(list);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
