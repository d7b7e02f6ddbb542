using SELMELIO.DataAnalytics.DataAccess.Entities;
using SELMELIO.Models;

namespace SELMELIO.SelvaRa.BookParameter
{
    internal static class BookParameterInspector
    {
        /// <summary>
        /// 本地教材的打包参数: 整册, 教材文件夹为书架记录的资源根目录
        /// </summary>
        public static DataParaInfo InitParameterInfoForLocalToNetwork(TransferTextbookModel tbMdl, bool hasNoParallelText)
        {
            string bookId = tbMdl.ID ?? tbMdl.TBId;
            return new DataParaInfo
            {
                BookId = bookId,
                ChapterId = "999999",
                RootPath = lanvoto.transfer.Common.PathHelper.GetNativeDataDic(bookId),
                HasNoParallelText = hasNoParallelText
            };
        }
    }
}
