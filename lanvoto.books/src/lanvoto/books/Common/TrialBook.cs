using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SELMELIO.Data;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;

namespace lanvoto.books.Common
{
    public partial class ActiveObject
    {
        /// <summary>
        /// 教材服务器上的教材与章节更新查询（地址接在 ConfigHelper.WebServerUrl 之后）
        /// </summary>
        public static class TrialBook
        {
            /// <summary>各教材有更新的章节</summary>
            public static ActiveResult<ChapterUpdateInfo> CheckUpdateChapter(List<string> lstTbid)
            {
                return Post<ChapterUpdateInfo>("textbook/check_chapter_update.json", "tbids", string.Join(",", lstTbid));
            }

            /// <summary>教材详情（tbids 以逗号分隔），含章节及其是否有更新</summary>
            public static ActiveResult<TrialBookDetail> GetTextbookDetail(string tbids)
            {
                return Post<TrialBookDetail>("textbook/detail.json", "tbids", tbids);
            }

            private static ActiveResult<T> Post<T>(string api, string name, string value)
            {
                string json = WebRequestHelper.HttpPostRequest(api, new Dictionary<string, string> { { name, value } });
                return string.IsNullOrWhiteSpace(json)
                    ? new ActiveResult<T> { errno = -1, errmsg = "no answer from " + api }
                    : JsonConvert.DeserializeObject<ActiveResult<T>>(json);
            }
        }
    }

    public class ActiveResult<T> : ActiveObject
    {
        public T[] results { get; set; }
    }

    public class ChapterUpdateInfo
    {
        public string tbid { get; set; }

        public List<string> lstChptUpdateInfo { get; set; }
    }

    public class TrialBookDetail
    {
        public string tbid { get; set; }

        public List<ChaptersModel> bookList { get; set; }
    }

    public static class Public
    {
        /// <summary>书架上的教材（本地库）</summary>
        public static TransferTextbookModel GetTextbookInfo(string tbid)
        {
            return new TransferTextBookDataAccess().GetMyTextBooks().FirstOrDefault(t => t.TextBookId == tbid);
        }
    }

    public static class BookUtility
    {
        /// <summary>把服务器上的教材详情（章节及其更新标记）记到书架上的教材</summary>
        public static TransferTextbookModel SerTrialBook(TrialBookDetail item, TransferTextbookModel tbInfo)
        {
            tbInfo.tbid = item.tbid;
            tbInfo.bookList = item.bookList ?? new List<ChaptersModel>();
            return tbInfo;
        }
    }
}
