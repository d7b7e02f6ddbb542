using System.Linq;
using System.Windows;
using lanvoto.reader;
using lanvoto.reader.View.Textbook;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Paramter;

namespace lanvoto.sdkContext
{
    /// <summary>Opening a textbook in the reader window (013 BaseBookReader; the plug-in sets BaseBookReader.Instance to its TextBookReader).</summary>
    public partial class SDKContext
    {
        private NotifyOpenBookReuslt mNotifyOpenBookReusltCallBack;
        private SetOwnerVisibility mOwnerVisibilityCallBack;

        /// <summary>Opens one of the signed-in user's downloaded textbooks at a page (-1: where the reader chooses).
        /// 0: the reader opens it and reports the outcome through the open-result callback; 1: nobody is signed in;
        /// 2: the book is not fully downloaded for the user; 3: there is no reader window.</summary>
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
