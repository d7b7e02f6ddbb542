using Newtonsoft.Json;
using SELMELIO.Models;
namespace SELMELIO.SelvaRa.Model
{
    /// <summary>
    /// 组织对象实体
    /// </summary>
    public class OrgModel
    {
        /// <summary>
        /// 客服
        /// </summary>
        [JsonProperty("contact_iphone")]
        public string ContactIphone { get; set; }

        /// <summary>
        /// 联系人
        /// </summary>
        [JsonProperty("contacts")]
        public string Contacts { get; set; }

        /// <summary>
        /// 合同号
        /// </summary>
        [JsonProperty("contract_code")]
        public string ContractCode { get; set; }
        /// <summary>
        /// 设备
        /// </summary>           
        [JsonProperty("device")]
        public DeviceModel Device { get; set; }

        /// <summary>
        /// ID
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// 父ID
        /// </summary>
        [JsonProperty("parent_id")]
        public string ParentId { get; set; }

        /// <summary>
        /// 发布社
        /// </summary>
        [JsonProperty("publisher")]
        public string Publisher { get; set; }

        /// <summary>
        /// 注册单位
        /// </summary>
        [JsonProperty("reg_name")]
        public string RegName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [JsonProperty("remarks")]
        public string Remarks { get; set; }

        /// <summary>
        /// 顺序
        /// </summary>
        [JsonProperty("sort")]
        public int Sort { get; set; }
    }
}
