using Newtonsoft.Json;
using System;

namespace SELMELIO.SelvaRa.Model
{
    public class InteractiveUserResourcesDataModel
    {
        /// <summary>
        /// 任课学段
        /// 对应传参scolaSectionFlag['小学','初中','高中','网络课',....]
        /// </summary>		
        [JsonProperty("rkxd")]
        public string Rkxd { get; set; }
        /// <summary>
        /// 学科（资源用户学科） 学科Keyvalue、“网络课”、“全部学科”
        /// </summary>		
        [JsonProperty("zxxkc")]
        public string Zxxkc { get; set; }
        /// <summary>
        /// 必修、选择性必修、选修
        /// </summary>		
        [JsonProperty("fascicule")]
        public string Fascicule { get; set; }
        /// <summary>
        /// 电子文件类型
        /// </summary>		
        [JsonProperty("dzwjlx")]
        public string Dzwjlx { get; set; }

        /// <summary>
        /// 资源类型的type
        /// </summary>		
        [JsonProperty("zylx")]
        public string Zylx { get; set; }
        /// <summary>
        /// 资源内容类型，对应资源管理系统字典"ex_zynrlx学科价值观课程和课例资源的内容类型"
        /// </summary>		
        [JsonProperty("ex_zynrlx")]
        public string Ex_zynrlx { get; set; }
        /// <summary>
        /// 数据范围,个人，课标资源，教材资源
        /// </summary>		
        [JsonProperty("rangeType")]
        public string RangeType { get; set; }
        /// <summary>
        /// 当前页码
        /// </summary>		
        [JsonProperty("pageNo")]
        public int PageNumber { get; set; }
        /// <summary>
        /// 每页条数
        /// </summary>		
        [JsonProperty("pageSize")]
        public int PageSize { get; set; }
        /// <summary>
        /// 总页数
        /// </summary>		
        [JsonProperty("pageTotal")]
        public string TotalPage { get; set; }

        /// <summary>
        /// 操作的动作类型：0.重命名1.下载2.删除
        /// </summary>		
        [JsonProperty("type")]
        public int Type { get; set; }

        /// <summary>
        /// 操作的用户Id
        /// </summary>		
        [JsonProperty("userid")]
        public string UserId { get; set; }
    }
}
