using System.Linq;
using System.Windows;
using lanvoto.reader;
using lanvoto.reader.View.Textbook;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Paramter;

namespace lanvoto.sdkContext
{
    /// <summary>在阅读器窗口中打开教材（lanvoto.reader BaseBookReader；插件把 BaseBookReader.Instance 设为它的 TextBookReader）</summary>
    public partial class SDKContext
    {
        private NotifyOpenBookReuslt mNotifyOpenBookReusltCallBack;
        private SetOwnerVisibility mOwnerVisibilityCallBack;

        /// <summary>打开当前用户已下载的教材到指定页（-1：由阅读器决定）。
        /// 0：阅读器打开并通过打开结果回调报告；1：未登录；2：教材未下载完成；3：没有阅读器窗口</summary>
        public int OpenBook(string id, int page = -1, Window owner = null)
        {
            if (mUserId == null)
                return 1;
            TransferTextbookModel book = GetLocalMyTextbookList().FirstOrDefault(t => t.TextBookId == id || t.ID == id);
            if (book == null || book.TransProgress != 100)
            {
                mNotifyOpenBookReusltCallBack?.Invoke(false, id, "教材未下载");
                return 2;
            }
            BaseBookReader reader = BaseBookReader.Instance;
            if (reader == null)
                return 3;
            CommonParamter.Instance.ClientId = mClientId;
            CommonParamter.Instance.LoginUserId = mUserId;
            reader.Owner = owner;
            reader.UserId = mUserId;
            reader.TextbookID = book.TextBookId ?? id;
            reader.TextbookName = book.Name;
            reader.InitPageNum = page;
            reader.NotifyOpenBookReusltCallBack = mNotifyOpenBookReusltCallBack;
            reader.SetOwnerVisibilityCallBack = mOwnerVisibilityCallBack;
            reader.ShowBookWinLimit(null, false, page > 0);
            return 0;
        }

        public int OpenBook(string id, Window owner)
        {
            return OpenBook(id, -1, owner);
        }

        public void SetNotifyOpenBookReusltCallBack(NotifyOpenBookReuslt callBack)
        {
            mNotifyOpenBookReusltCallBack += callBack;
        }

        public void RemoveNotifyOpenBookReusltCallBack(NotifyOpenBookReuslt callBack)
        {
            mNotifyOpenBookReusltCallBack -= callBack;
        }

        public void SetOwnerVisibilityCallBack(SetOwnerVisibility callBack)
        {
            mOwnerVisibilityCallBack += callBack;
        }

        public void RemoveOwnerVisibilityCallBack(SetOwnerVisibility callBack)
        {
            mOwnerVisibilityCallBack -= callBack;
        }
    }
}
