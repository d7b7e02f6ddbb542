/*
 * Plain data classes that Json.NET fills from a paged book query reply: errno, errmsg and data at
 * the root, and under data a total, paging info and a book array.
 */
using Newtonsoft.Json;

namespace lanvoto.books.ViewModel
{
    /// <summary>
    /// BookListData
    /// </summary>
  public class QueryRootobject
    {
        [JsonProperty("errno")]
        public string ErrorNo { get; set; }

        [JsonProperty("data")]
        public QueryData Data { get; set; }

        [JsonProperty("errmsg")]
        public string ErrorMsg { get; set; }

        /// <summary>
        /// Has no JsonProperty attribute, so it binds by its own name rather than a snake_case key.
        /// </summary>
        public string statusCode { get; set; }
    }

    public class QueryData
    {
        /// <summary>
        /// Counts are kept as strings, so callers must parse them before doing arithmetic.
        /// </summary>
        [JsonProperty("total")]
        public string Total { get; set; }

        [JsonProperty("page")]
        public QureyPage Page { get; set; }

        [JsonProperty("list")]
        public BooksList[] BookList { get; set; }
    }

    public class QureyPage
    {
        [JsonProperty("total")]
        public string Total { get; set; }

        [JsonProperty("current")]
        public string Current { get; set; }

    }

    public class BooksList
    {
        [JsonProperty("cover_img_url")]
        public string CoverImgUrl { get; set; }

        [JsonProperty("id")]
        public string ID { get; set; }

        [JsonProperty("detail")]
        public lanvoto.models.BookDetail Detail { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
