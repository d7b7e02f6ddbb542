/*
 * Mirrors the JSON envelope of a paged book-list response: an error code and message at the top,
 * and a data object holding the total, the page position, an image path and the list of
 * BookCenterDtpModel entries.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace lanvoto.models
{
    public class BookCenterDtpResultModel
    {
        [JsonProperty("errno")]
        public string Code { get; set; }

        [JsonProperty("errmsg")]
        public string Msg { get; set; }

        [JsonProperty("data")]
        public DataResult BookData { get; set; }
    }

    public class DataResult
    {
        /// <summary>
        /// The key "total" appears twice: here it is the count under data, while
        /// PageInfoResult.TotalPage reads the same key inside data.page.
        /// </summary>
        [JsonProperty("total")]
        public int TotalCount { get; set; }

        [JsonProperty("page")]
        public PageInfoResult PageData { get; set; }

        /// <summary>
        /// A response without "list" leaves this null rather than empty.
        /// </summary>
        [JsonProperty("list")]
        public List<BookCenterDtpModel> LstBook { get; set; }

        /// <summary>
        /// 图片路径
        /// </summary>
        [JsonProperty("path")]
        public string ImagePath { get; set; }
    }

    public class PageInfoResult
    {
        /// <summary>
        /// 表示总的页数
        /// </summary>
        [JsonProperty("total")]
        public int TotalPage { get; set; }

        /// <summary>
        /// 表示当前的页数
        /// </summary>
        [JsonProperty("current")]
        public int CurrentPage { get; set; }
    }
}
