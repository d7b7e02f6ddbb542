/*
 * Holds one textbook record as plain get/set properties whose snake_case names match the JSON keys
 * Json.NET maps them to. No custom converters are needed for serialization either way.
 */
using Newtonsoft.Json;

namespace lanvoto.utility.Common
{
    public class Textbook
    {
        /// <summary>
        /// The identifier is long rather than int, so values above int.MaxValue fit.
        /// </summary>
        public long id { get; set; }

        /// <summary>
        /// 教材名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 教材副标题
        /// </summary>
        public string sub_heading { get; set; }

        /// <summary>
        /// Each integer code here and below is paired with a matching _name string. The two values
        /// are independent properties, and nothing in this class keeps them consistent.
        /// </summary>
        public int rkxd { get; set; }
        public string rkxd_name { get; set; }

        public int nj { get; set; }
        public string nj_name { get; set; }

        public int zxxkc { get; set; }
        public string zxxkc_name { get; set; }

        /// <summary>
        /// 学期代码
        /// </summary>
        public string fascicule { get; set; }
        /// <summary>
        /// Unlike the other coded fields, the fascicule code is a string. Both the code and its
        /// name pass through unconverted.
        /// </summary>
        public string fascicule_name { get; set; }

        /// <summary>
        /// 出版年份
        /// </summary>
        public int year { get; set; }

        /// <summary>
        /// 书号
        /// </summary>
        public string isbn { get; set; }

        /// <summary>
        /// 出版社
        /// </summary>
        public string publisher { get; set; }

        public string source_id { get; set; }

        public string ex_content_version { get; set; }

        /// <summary>
        /// 下载次数
        /// </summary>
        public int down_times { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        public int s_state { get; set; }

        /// <summary>
        /// 创建者
        /// </summary>
        public string s_creator { get; set; }
        public string s_creator_name { get; set; }
        /// <summary>
        /// Creation and modification times are kept as strings rather than DateTime. Whatever
        /// format arrives is stored and written back unchanged, with no parsing or validation.
        /// </summary>
        public string s_create_time { get; set; }
        public string s_modifier { get; set; }
        public string s_modifier_name { get; set; }
        public string s_modify_time { get; set; }

        public int ex_books { get; set; }

        public int ex_booke { get; set; }

        public int ex_pages { get; set; }

        public string ed { get; set; }

        /// <summary>
        /// 出版时间
        /// </summary>
        public string publication_time { get; set; }

        public string folio { get; set; }

        public string series { get; set; }

        /// <summary>
        /// 内容描述
        /// </summary>
        public string content { get; set; }

        /// <summary>
        /// These sizes are long so that large totals do not overflow an int.
        /// </summary>
        public long pc_size { get; set; }

        public long mobile_size { get; set; }

        public long res_size { get; set; }

        /// <summary>
        /// 资源数量
        /// </summary>
        public int res_count { get; set; }

        /// <summary>
        /// 教材包版本号
        /// </summary>
        public int tb_version { get; set; }

        /// <summary>
        /// 资源包版本号
        /// </summary>
        public int res_version { get; set; }

        /// <summary>
        /// The attribute pins the JSON key to the same text as the property name. Renaming the
        /// property in code therefore would not change the serialized key.
        /// </summary>
        [JsonProperty(propertyName: "ex_rely")]
        public string ex_rely { get; set; }
    }
}
