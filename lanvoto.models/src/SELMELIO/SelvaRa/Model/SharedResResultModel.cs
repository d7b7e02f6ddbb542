using Newtonsoft.Json;
using SELMELIO.Models;


namespace SELMELIO.SelvaRa.Model
{
    /// <summary>
    ///  获取资源列表返回值 实体
    /// </summary>
    public class SharedResResultModel
    {
        /// <summary>
        /// 返回资源对象
        /// </summary>
        [JsonProperty("resObject")]
        public UserResourceModel UserResourceModel { get; set; }
        /// <summary>
        /// 返回标示（"0"表示成功，"1"表示失败）
        /// </summary>
        [JsonProperty("_APP_RESULT_OPT_CODE")]
        public string Code { get; set; }
    }
    /// <summary>
    ///  资源列表分页模型
    /// </summary>
    public class SharedResListResultModel
    {
        /// <summary>
        /// 返回资源实体列表
        /// </summary>
        [JsonProperty("resList")]
        public SharedResDataModelList SharedResDataModelList { get; set; }
        /// <summary>
        /// 返回结果状态
        /// </summary>
        [JsonProperty("_APP_RESULT_OPT_CODE")]
        public string Code
        { get; set; }
        /// <summary>
        /// 返回总页数
        /// </summary>
        [JsonProperty("totalpage")]
        public int? TotalPage { get; set; }
        /// <summary>
        /// 返回总记录数
        /// </summary>
        [JsonProperty("_APP_RESULT_COUNT")]
        public int? TotalCount { get; set; }
        /// <summary>
        /// 返回服务器地址
        /// </summary>
        [JsonProperty("u_path")]
        public string BaseUrl { get; set; }

    }
    /// <summary>
    /// WJ云盘打开资源返回值 实体
    /// </summary>
    public class WjResResultModel
    {
        /// <summary>
        /// 返回标示
        /// </summary>
        [JsonProperty("code")]
        public string Code { get; set; }
        /// <summary>
        /// 返回消息
        /// </summary>
        [JsonProperty("message")]
        public string Msg
        { get; set; }
        /// <summary>
        /// 返回资源列表
        /// </summary>
        [JsonProperty("result")]
        public SharedResListResultModel Result { get; set; }
    }
}
