using lanvoto.core.Controller;
using SELMELIO.Models;
using System.Linq;

namespace SELMELIO.SelvaRa.Transfer
{
    /// <summary>
    /// 传输记录：未完成的资源
    /// </summary>
    public class TransTextBooksRecords
    {
        /// <summary>
        /// 未完成资源的提示；全部完成时为“已下载完成”
        /// </summary>
        public string GetIncompleteMsg()
        {
            int count = LantevanTransferManager.GetCachedList().Count(t => t.TransferState != TransferState.Completed);
            return count == 0 ? "已下载完成" : string.Format("还有{0}个资源未下载完成", count);
        }
    }
}
