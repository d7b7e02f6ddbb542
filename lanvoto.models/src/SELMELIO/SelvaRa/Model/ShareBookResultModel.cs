using Newtonsoft.Json;

namespace SELMELIO.SelvaRa.Model
{
    /// <summary>
    /// 分享图书实体
    /// </summary>
    public class ShareBookResultModel
    {
        /// <summary>
        /// 服务器处理标记
        /// </summary>
        [JsonProperty("_APP_RESULT_OPT_CODE")]
        public int Result { get; set; }
        /// <summary>
        /// 当前页码数
        /// </summary>
        [JsonProperty("_APP_P_NO")]
        public int CurPageNum { get; set; }
        /// <summary>
        /// 总的页码数
        /// </summary>
        [JsonProperty("_APP_P_COUNT")]
        public int TotlePageCount { get; set; }

        /// <summary>
        /// 总记录数
        /// </summary>
        [JsonProperty("_APP_RESULT_COUNT")]
        public int TotleResultCount { get; set; }

        /// <summary>
        /// 显示一页的记录
        /// </summary>
        [JsonProperty("_APP_P_ROW_SIZE")]
        public int PageSize { get; set; }

        /// <summary>
        /// 统计列表
        /// </summary>
        [JsonProperty("_APP_RESULT_LIST")]
        public ShareBookDataModelList ShareBookList { get; set; }

    }
  
    /// <summary>
    /// 查询结果
    /// </summary>
    public class ShareBookResult
    {
        /// <summary>
        /// 结果标识
        /// </summary>
        public int ResultFlag { get; set; }
    }
}
