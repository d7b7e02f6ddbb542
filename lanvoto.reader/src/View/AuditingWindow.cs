/*
 * Collects a reviewer's rejection of a resource or textbook page, made of a written opinion plus
 * up to five local images, and also lists the questions already logged against the same object.
 * Loading starts a background HTTP request whose results are added to AuditModels on the UI
 * thread. The image list ends with an empty placeholder entry that carries the add-image button,
 * and picked files are inserted ahead of it. Submitting uploads each picked image to cloud
 * storage, appends its path to ImageFileUrl, then sends the model through
 * AuditingHelper.AuditingRes with State 2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.Utilities;
using SELMELIO.Windows;
using lanvoto.models;
using lanvoto.reader.Common;
using lanvoto.reader.View.Textbook;
using lanvoto.utility;
using lanvoto.utility.View;
using System.Collections.ObjectModel;
using SELMELIO.Enums;
using Path = System.IO.Path;

namespace lanvoto.reader.View
{
    /// <summary>
    /// AuditingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AuditingWindow : SDKBaseWindow
    {
        #region Property
        /// <summary>
        /// Must be set through the one-argument constructor before the window loads; the
        /// parameterless constructor leaves it null, and the Loaded handler reads it without a
        /// check.
        /// </summary>
        private AuditModel AuditingModel { get; set; }
        /// <summary>
        /// Existing question records fetched on load; bound to auditList and filled only through
        /// the Dispatcher because the fetch runs off the UI thread.
        /// </summary>
        private ObservableCollection<AuditModel> AuditModels { get; set; } = new ObservableCollection<AuditModel>();

        /// <summary>
        /// File dialog filter; built on the first browse when empty and reused after that, so a
        /// caller can preset it.
        /// </summary>
        public string FileterExt { get; set; } = string.Empty;
        #endregion


        #region .Ctor
        public AuditingWindow()
        {
            InitializeComponent();
            Loaded += AuditingWindow_Loaded;
        }

        private void AuditingWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.auditList.ItemsSource = AuditModels;
            txtTitle.Text = AuditingModel.Title;
            // Adds the placeholder entry with an empty path that shows the add-image button;
            // UploadImageFile skips it because its path is empty, and picks are inserted before it
            // so it stays last.
            AuditingModel.ImageFileLocalPaths.Add(new AuditImageModel
            {
                ImageFileFullUrl = "",
                AddImageVisibility = Visibility.Visible
            });
            this.filesList.ItemsSource = AuditingModel.ImageFileLocalPaths;

            Task.Factory.StartNew(() =>
            {
                try
                {
                    //获取原有问题单
                    var url = string.Format("{0}{1}", WebApiConstants.AuditHost, WebApiConstants.REVIEW_LOG_LIST);
                    Dictionary<string, string> paramDic = new Dictionary<string, string>();

                    // Query keys depend on ObjectType: 0 and 2 query by res_id with res_type "0"
                    // or "1" and about_type 2, 4 uses res_id with res_type "2", 1 queries a
                    // textbook page by tb_id and page with about_type 1, and 3 queries the whole
                    // textbook with about_type 3. Any other type sends only terminal_type.
                    switch (AuditingModel.ObjectType)
                    {
                        case 0:
                        case 2:

                            paramDic.Add("res_id", AuditingModel.ObjectId);
                            paramDic.Add("res_type", AuditingModel.ObjectType == 0 ? "0" : "1");
                            paramDic.Add("about_type", "2");
                            break;
                        case 1:
                            paramDic.Add("tb_id", AuditingModel.ObjectId);
                            paramDic.Add("page", AuditingModel.PageNum.ToString());
                            paramDic.Add("about_type", "1");
                            break;
                        case 3:

                            paramDic.Add("tb_id", AuditingModel.ObjectId);
                            paramDic.Add("about_type", "3");
                            break;
                        case 4:
                            paramDic.Add("res_id", AuditingModel.ObjectId);
                            paramDic.Add("res_type", "2");
                            paramDic.Add("about_type", "2");
                            break;
                    }

                    paramDic.Add("terminal_type", "0");

                    // The request runs on the pool thread started above, not the UI thread; an
                    // empty reply ends the fetch without logging.
                    var json = SELMELIO.SelvaRa.Common.HttpHelper.HttpPost(url, paramDic, null, lanvoto.utility.Paramter.SecurityConst.SecurityKey);

                    if (string.IsNullOrEmpty(json))
                        return;

                    QuestionLogListRoot root = JsonHelper.Instance.JsonsDeserialize<QuestionLogListRoot>(json);
                // A reply that fails to parse or carries a result code other than
                // AuditingHelper.SUCCESS_CODE is logged with its raw JSON and nothing is listed.
                if (root == null || root._APP_RESULT_OPT_CODE != AuditingHelper.SUCCESS_CODE)
                {
                    LogHelper.Instance.Error("请求出错" + json);
                    return;
                }
                if (root.log_list == null)
                {
                    return;
                }

                foreach (var item in root.log_list)
                {
                    var m = new AuditModel
                    {
                        Id = item.QuestionId,
                        AuditUserId = item.AgentId,
                        AuditUserName = item.CreateUserName,
                        AuditContent = item.QuestionResume,
                        State = item.State,
                        StateText = item.StateText,
                        CreateTime = item.CreateTime,
                        ReviewResultName = item.ReviewResultName
                    };
                    if (!string.IsNullOrEmpty(item.AttachFilePath))
                    {
                        // AttachFilePath holds comma-separated server paths; empty pieces are
                        // dropped, so "a.png,,b.png" gives two images, each resolved to a full URL
                        // against the server device.
                        var url2 = item.AttachFilePath.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var i in url2)
                        {
                            m.ImagesFullUrls.Add(new AuditImageModel
                            {
                                ImageFileFullUrl = TransFileCommonHelper.GetResUrl(DeviceFlags.SERVER, i)
                            });
                        }
                    }
                    // Each record is queued to the UI thread separately, so the list fills in
                    // order as the dispatcher runs the queued adds.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        AuditModels.Add(m);
                    }));
                }
                }
                catch (Exception ex)
                {
                    // Any exception in the fetch is only logged, leaving the list with whatever
                    // records were already queued.
                    LogHelper.Instance.Error(string.Format("获取已有问题失败：{0}", ex));
                }

            });
        }

        public AuditingWindow(AuditModel auditingModel) : this()
        {
            this.AuditingModel = auditingModel;
            // Type 1 is a textbook page, so the title and name labels are switched to textbook
            // wording.
            if (auditingModel.ObjectType == 1)
            {
                tb_title.Text = "教材页面审核";
                tb_Name.Text = "教材名称";
            }

        }

        private void gridTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void btnCommint_Click(object sender, RoutedEventArgs e)
        {
            // The opinion text is required; the box is refocused so the reviewer can type it
            // straight away.
            if (string.IsNullOrEmpty(tb_ifno.Text))
            {
                CustomMessageBox.Info("请输入审核意见", "确定", "", this, WindowStartupLocation.CenterOwner);
                tb_ifno.Focus();
                return;
            }
            // Images go up first; if any upload fails the window stays open with the text intact
            // so the reviewer can retry.
            if (!UploadImageFile())
                return;

            AuditingModel.State = 2;
            AuditingModel.AuditContent = tb_ifno.Text;
            AuditingHelper.AuditingRes(AuditingModel);

            this.Close();

        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnBro_Click(object sender, RoutedEventArgs e)
        {
            // The count includes the placeholder, so the limit of 6 allows five picked images:
            // with the placeholder plus 5 picks, further browsing is refused.
            if (AuditingModel.ImageFileLocalPaths.Count >= 6)
            {
                return;
            }
            var dialog = new System.Windows.Forms.OpenFileDialog
            {
                CheckFileExists = true,
                Multiselect = false
            };
            if (string.IsNullOrEmpty(FileterExt))
            {
                StringBuilder filesbuilder = new StringBuilder();
                filesbuilder.Append("所有文件(*.*)|*.*|");
                filesbuilder.Append("(*.jpeg)|*.jpeg|");
                filesbuilder.Append("(*.png)|*.png|");
                filesbuilder.Append("(*.jpg)|*.jpg|");
                filesbuilder.Append("(*.bmp)|*.bmp");

                FileterExt = filesbuilder.ToString();
            }
            dialog.Filter = FileterExt;

            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            // Inserting at index 0 keeps the placeholder last, which the hide and restore code
            // below and in the delete handlers relies on.
            AuditingModel.ImageFileLocalPaths.Insert(0, new AuditImageModel
            {
                ImageFileFullUrl = dialog.FileName,
                AddImageVisibility = Visibility.Collapsed
            });
            // Once the sixth entry exists (five picks and the placeholder), the placeholder at the
            // end is hidden entirely so no more can be added.
            if (AuditingModel.ImageFileLocalPaths.Count >= 6)
            {
                var m = AuditingModel.ImageFileLocalPaths[AuditingModel.ImageFileLocalPaths.Count - 1];
                m.AddImageVisibility = Visibility.Collapsed;
                m.ImageVisibility = Visibility.Collapsed;
            }

        }
        private bool UploadImageFile()
        {
            if (AuditingModel.ImageFileLocalPaths == null || AuditingModel.ImageFileLocalPaths.Count == 0)
                return true;

            this.tb_StateInfo.Text = "正在上传图片，请稍候...";

            bool result = true;
            // Kept so a failed upload can roll back every path appended by earlier successes in
            // this same call.
            var originalImageFileUrl = AuditingModel.ImageFileUrl;
            foreach (var imageFile in AuditingModel.ImageFileLocalPaths)
            {
                if (string.IsNullOrEmpty(imageFile.ImageFileFullUrl))
                {
                    continue;
                }
                var srcFullName = imageFile.ImageFileFullUrl;

                // A fresh GUID name with the source extension avoids name clashes in the shared
                // folder; C:\pics\p.png uploads as <guid>.png.
                var newName = Guid.NewGuid().ToString() + Path.GetExtension(srcFullName);
                var clientId = CommonParamter.Instance.ClientId;
                var currentUserId = CommonParamter.Instance.CurrentUserId;

                string destFullDirectory = "/mycloud/" + clientId + "/" + currentUserId + "/" + "photo" + "/";

                // The leading slash is removed so the upload subpath is relative, e.g.
                // "mycloud/c1/u7/photo/".
                if (destFullDirectory.StartsWith("/") || destFullDirectory.StartsWith("\\"))
                {
                    destFullDirectory = destFullDirectory.Substring(1);
                }

                var uploada = new TransferFileModel();
                uploada.SrcFullName = srcFullName;
                uploada.UploadSubjoinPath = destFullDirectory;
                uploada.FileName = Path.GetFileName(srcFullName);
                uploada.NewName = newName;

                uploada.DeviceFlag = DeviceFlags.CLOUD;
                uploada.ShowSpeedFlg = false;

                if (new TransFileCommonHelper().UploadFile(uploada, null) == true)
                {
                    tb_StateInfo.Text = "上传完成";

                    // With the example folder this yields "mycloud/c1/u7/photo/<guid>.png", then a
                    // leading slash is restored. Each success appends ",/mycloud/..." so a model
                    // starting empty ends up with a comma before its first path.
                    var fileUrl = Path.Combine(destFullDirectory, newName);
                    if(!fileUrl.StartsWith("/"))
                    {
                        fileUrl = "/" + fileUrl;
                    }
                    AuditingModel.ImageFileUrl += string.Format(",{0}", fileUrl);
                }
                else
                {
                    tb_StateInfo.Text = "";

                    CustomMessageBox.Info("头像上传失败，请重试。", "确定", "",
                    System.Windows.Window.GetWindow(this), WindowStartupLocation.CenterOwner);

                    // Restores the earlier value and stops at the first failure; later images are
                    // not attempted and the caller keeps the window open.
                    AuditingModel.ImageFileUrl = originalImageFileUrl;
                    result = false;
                    break;
                }
            }
            return result;

        }

        private void OpenImage(List<string> urls)
        {
            if (urls == null || urls.Count == 0)
                return;
            // Both OpenImage overloads point a local HTML player under the SDK third-party
            // directory at the image, passing its URL Base64-encoded as host plus the model's Id,
            // login user id and access token.
            var hls = Path.Combine(SELMELIO.ZaldeNix.SdkConstants.SdkThirdlibDirectory, SELMELIO.ZaldeNix.SdkConstants.ThirdLibBase, "player\\hls_new.html");

            // Only the first URL goes into the player address; the full list travels in the
            // dictionary, each URL mapped to the model's Id.
            string param = EncodeBase64UTF8(urls[0]);
            string url = $"{hls}?resType=3&host={param}&resId={AuditingModel.Id}&lantevan_userid={CommonParamter.Instance.LoginUserId}&lantevan_accesstoken={CommonParamter.Instance.AccToken.Token}";
            Dictionary<string, string> res = new Dictionary<string, string>();
            foreach (var s in urls)
            {
                res.Add(s, AuditingModel.Id);
            }
            BaseBookReader.Instance.mBookResHelper.OpenH5Resource3("file:///" + url, res, this, null, null);
        }
        private void OpenImage(string url)
        {
            if (string.IsNullOrEmpty(url))
                return;

            var hls = Path.Combine(SELMELIO.ZaldeNix.SdkConstants.SdkThirdlibDirectory, SELMELIO.ZaldeNix.SdkConstants.ThirdLibBase, "player\\hls_new.html");

            var h5Url = string.Format("{0}?resType=3&host={1}&resId={2}&lantevan_userid={3}&lantevan_accesstoken={4}", hls, EncodeBase64UTF8(url), AuditingModel.Id, CommonParamter.Instance.LoginUserId, CommonParamter.Instance.AccToken.Token);

            Dictionary<string, string> res = new Dictionary<string, string>();
            res.Add(url, AuditingModel.Id);
            BaseBookReader.Instance.mBookResHelper.OpenH5Resource3("file:///" + h5Url, res, this, null, null);
        }
        private void ReActiveWindow()
        {
            if (CommonParamter.Instance.IsTeaching)
                return;

            // Unless teaching, queues activation on the UI thread and detaches itself from
            // CloseExMehtod, so each subscription reactivates the window once; while teaching it
            // stays attached.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.Activate();
                BaseBookReader.Instance.mBookResHelper.CloseExMehtod -= ReActiveWindow;
            }));
        }

        protected static string EncodeBase64UTF8(string data)
        {
            string s = "";
            // GetBytes runs outside the try; if the Base64 step throws, the raw text is returned
            // instead. Example: "ab" becomes "YWI=".
            byte[] b = System.Text.Encoding.UTF8.GetBytes(data);

            try
            {
                s = Convert.ToBase64String(b);
            }
            catch
            {
                s = data;
            }
            return s;
        }
        #endregion
        #region Event
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var img = sender as Image;
            if (img == null || img.DataContext == null)
            {
                return;
            }
            var m = img.DataContext as AuditImageModel;
            if (m == null || string.IsNullOrEmpty(m.ImageFileFullUrl))
                return;
            // A thumbnail belonging to a fetched record opens that record's whole image set;
            // otherwise, as for a pick in the upload list, it opens alone.
            var ma = AuditModels.Where(item => item.ImagesFullUrls.Contains(m)).FirstOrDefault();
            if (ma == null)
            {
                OpenImage(m.ImageFileFullUrl);
            }
            else
            {
                List<string> urls = new List<string>();
                foreach (var item in ma.ImagesFullUrls)
                {
                    urls.Add(item.ImageFileFullUrl);
                }
                OpenImage(urls);
            }
        }

        private void btnBro_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            btnBro_Click(sender, e);
        }

        private void Image_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            var img = sender as Image;
            if (img == null || img.DataContext == null)
            {
                return;
            }
            var m = img.DataContext as AuditImageModel;
            if (m == null || string.IsNullOrEmpty(m.ImageFileFullUrl))
                return;
            // In the five-pick case removal drops the count below 6, so the last entry, the
            // placeholder, gets its add button shown again.
            AuditingModel.ImageFileLocalPaths.Remove(m);
            if (AuditingModel.ImageFileLocalPaths.Count < 6)
            {
                AuditingModel.ImageFileLocalPaths[AuditingModel.ImageFileLocalPaths.Count - 1].AddImageVisibility = Visibility.Visible;
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn == null || btn.DataContext == null)
            {
                return;
            }
            var m = btn.DataContext as AuditImageModel;
            if (m == null || string.IsNullOrEmpty(m.ImageFileFullUrl))
                return;
            // Same removal as the image click handler: the placeholder's path is empty, so it is
            // never deleted here and remains the last item indexed below.
            AuditingModel.ImageFileLocalPaths.Remove(m);
            if (AuditingModel.ImageFileLocalPaths.Count < 6)
            {
                AuditingModel.ImageFileLocalPaths[AuditingModel.ImageFileLocalPaths.Count - 1].AddImageVisibility = Visibility.Visible;
            }
        }
#endregion
    }
}
