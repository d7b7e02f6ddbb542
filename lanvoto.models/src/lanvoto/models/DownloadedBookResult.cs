/*
 * Maps the downloaded-book response JSON keys dataList, statusCode and msg onto properties through
 * Newtonsoft.Json attributes.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SELMELIO.Models;

namespace lanvoto.models
{
    /// <summary>
    /// 下载完成书本接口返回结果
    /// </summary>
    public class DownloadedBookResult
    {
        [JsonProperty("dataList")]
        public List<DownloadedBookModel> BookList {get;set;}

        [JsonProperty("statusCode")]
        public string Code { get; set; }

        [JsonProperty("msg")]
        public string Msg { get; set; }

        /// <summary>
        /// True only when Code is exactly the string "200"; null or any other text counts as
        /// failure.
        /// </summary>
        public bool IsSuccess => Code == "200";
    }
}
