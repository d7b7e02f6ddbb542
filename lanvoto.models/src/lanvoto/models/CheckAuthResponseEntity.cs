using Newtonsoft.Json;

namespace lanvoto.models
{
    public class CheckAuthResponseEntity
    {
        /// <summary>
        /// 接口返回字段，授权是否成功
        /// </summary>
        [JsonProperty("errno")]
        public int errno { get; set; }

        /// <summary>
        /// 接口返回字段，授权类型
        /// </summary>
        [JsonProperty("auth_type")]
        public  int auth_type { get; set; }

        /// <summary>
        /// 接口返回字段，授权模式
        /// </summary>
        [JsonProperty("auth_rkxd")]
        public  int rkxd { get; set; }


        /// <summary>
        /// 接口返回字段，是否可下载
        /// </summary>
        [JsonProperty("download")]
        public  bool download { get; set; }

        /// <summary>
        /// 接口返回字段，下载次数
        /// </summary>
        [JsonProperty("able_times")]
        public  int able_time { get; set; }

        /// <summary>
        ///  接口返回字段，提示信息
        /// </summary>
        [JsonProperty("msg")]
        public  string msg { get; set; }

    }
}
