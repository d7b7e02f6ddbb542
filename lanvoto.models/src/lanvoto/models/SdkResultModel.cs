using Newtonsoft.Json;

namespace lanvoto.models
{
    /// <summary>
    /// sdk返回值数据模型
    /// </summary>
    public class SdkResultModel
    {
        /// <summary>
        /// 描述
        /// </summary>
        [JsonProperty(PropertyName = "msg")]
        public string Message { get; set; }
        /// <summary>
        /// 错误码
        /// </summary>
        [JsonProperty(PropertyName = "statusCode")]
        public string Code { get; set; }

    }
   
}
