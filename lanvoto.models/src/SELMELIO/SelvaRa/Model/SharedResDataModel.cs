using Newtonsoft.Json;
using SELMELIO.Models;
using System.Collections.ObjectModel;

namespace SELMELIO.SelvaRa.Model
{
    /// <summary>
    /// 分享数据模型
    /// </summary>
    public class SharedResDataModel : BaseModel
    {
        /// <summary>
        /// 资源Id
        /// </summary>
        [JsonProperty("id")]
        public string ResId { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        [JsonProperty("title")]
        public string ResTitle { get; set; }
        /// <summary>
        /// 路径
        /// </summary>
        [JsonProperty("file_path")]
        public string FilePath { get; set; }
        /// <summary>
        /// 文件大小
        /// </summary>
        [JsonProperty("file_size")]
        public double ResSize { get; set; }

        public string ResImage {get;set;}

        public string ShowResSize {get;set;}

        /// <summary>
        /// 共享单位
        /// </summary>
        [JsonProperty("org_name")]
        public string ResShareUnit { get; set; }
        /// <summary>
        /// 资源来源
        /// </summary>
        [JsonProperty("range_name")]
        public string ResSource { get; set; }
        /// <summary>
        /// 资源评分
        /// </summary>
        [JsonProperty("score")]
        public double? ResScore { get; set; }
        /// <summary>
        /// 资源类型
        /// </summary>
        [JsonProperty("file_format")]
        public string ResType { get; set; }
        /// <summary>
        /// 创作时间
        /// </summary>
        [JsonProperty("s_modify_time")]
        public string ResTime { get; set; }
        /// <summary>
        /// 创作者
        /// </summary>
        [JsonProperty("s_creator_name")]
        public string ResAuthor { get; set; }

        /// <summary>
        /// 创作者Id
        /// </summary>
        [JsonProperty("s_creator")]
        public string ResAuthorId { get; set; }

        /// <summary>
        /// 教育资源类型ID
        /// </summary>
        [JsonProperty("ex_zynrlx")]
        public string ExZynrlID { get; set; }

        /// <summary>
        /// 教育资源类型名称
        /// </summary>
        [JsonProperty("ex_zynrlx_name")]
        public string ExZynrlName { get; set; }

        /// <summary>
        /// 电子文件格式
        /// </summary>
        [JsonProperty("dzwjlx")]
        public string Dzwjlx { get; set; }

        /// <summary>
        /// 电子文件格式
        /// </summary>
        [JsonProperty("dzwjlx_name")]
        public string DzwjlxName { get; set; }

        [JsonProperty("res_type")]
        public string ResFlg { get; set; }

        /// <summary>
        /// 树目录
        /// </summary>
        [JsonProperty("ori_tree_code")]
        public string OriTreeCode { get; set; }

        /// <summary>
        /// 树ID
        /// </summary>
        [JsonProperty("tb_id")]
        public string TbId { get; set; }

    }
    /// <summary>
    /// 分享资源列表
    /// </summary>
    public class SharedResDataModelList : ObservableCollection<SharedResDataModel>
    { 
    }
}
