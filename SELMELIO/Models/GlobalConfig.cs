namespace SELMELIO.Models
{
    /// <summary>
    /// 阅读器各库共用的全局设置
    /// </summary>
    public static class GlobalConfig
    {
        /// <summary>
        /// 资源库资源的类型
        /// </summary>
        public enum LIB_RES_FLAG
        {
            ELET
        }

        /// <summary>课程客户端本地网页的根地址（目录或URL）</summary>
        public static string ApiPath { get; set; } = "http://127.0.0.1/";

        /// <summary>知识请求时传给课程页面的键</summary>
        public static string DataTextKey { get; set; } = "";

        /// <summary>教材知识的数据源（DataText.DataTextLocal：本地数据库）</summary>
        public static DataText DataText { get; } = new DataText();

        /// <summary>文件地址默认解析到的设备</summary>
        public static DeviceFlags DFlags { get; set; } = DeviceFlags.PC;
    }
}
