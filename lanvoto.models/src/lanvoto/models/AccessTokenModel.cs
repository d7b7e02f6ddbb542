using Newtonsoft.Json;
namespace lanvoto.models
{
    /// <summary>
    /// Token模型
    /// </summary>
    public class AccessTokenModel
    { 
 
        /// <summary>
        /// token
        /// </summary>
        [JsonProperty("access_token")]
        public string Token { get; set; }

        /// <summary>
        /// 客户端Id
        /// </summary>
        [JsonProperty("client_id")]
        public string ClientId { get; set; }

        /// <summary>
        /// 过期时间
        /// </summary>
        [JsonProperty("expires_time")]
        public string ExpiresTime { get; set; }
        /// <summary>
        /// ticket
        /// </summary>
        [JsonProperty("ticket")]
        public string Ticket { get; set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        [JsonProperty("user_id")]
        public string UserId { get; set; }
        /// <summary>
        /// 权限
        /// </summary>
        public Userattribute userAttribute { get; set;  }

        public bool IsJournalEnable { get; private set; }
       

        public int ResourceDownload { get; private set; }

    }
}
