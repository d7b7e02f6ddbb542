/*
 * Describes one sidebar course entry that Newtonsoft.Json fills from a JSON object, and carries a
 * Table attribute naming "sidebardata". The C# property names differ from the JSON keys, so the
 * JsonProperty attributes alone decide the wire format. CourseType, LocalVersion, RetrievingState
 * and LastModified are marked JsonIgnore, so they are never read from or written to JSON and must
 * be set in code.
 */
using SELMELIO.Attributes;
using Newtonsoft.Json;
using System;

namespace lanvoto.models
{
    /// <summary> 课程类型 </summary>
    [Table("sidebardata")]
    public class SidebarDataModel
    {
        #region json
        /// <summary>
        /// The JSON key "id" lands in CourseId, so renaming the property does not change the key,
        /// but editing the attribute string does.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string CourseId { get; set; }

        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        /// <summary>
        /// 1.互动课  2.特色课 （NoCard）无卡课
        /// </summary>
        [JsonIgnore]
        public CourseType CourseType { get; set; }

        /// <summary>
        /// "tb_id" and "chapter_id" are kept as strings, so numeric or text ids both deserialize
        /// without conversion.
        /// </summary>
        [JsonProperty(PropertyName = "tb_id")]
        public string BookId { get; set; }

        [JsonProperty(PropertyName = "chapter_id")]
        public string ChapterId { get; set; }

        /// <summary>
        /// If "courseware_version" is absent the value stays 0, and a non-numeric value makes
        /// deserialization throw.
        /// </summary>
        [JsonProperty(PropertyName = "courseware_version")]
        public int Version { get; set; }

        /// <summary>
        /// Being ignored, LocalVersion stays 0 after deserialization and is left out when the
        /// object is serialized.
        /// </summary>
        [JsonIgnore]
        public int LocalVersion { get; set; }
        /// <summary>
        /// Also ignored by JSON, so its value comes only from code that sets it.
        /// </summary>
        [JsonIgnore]
        public RetrievingState RetrievingState { get; set; }

        /// <summary>
        /// "xc_path" is stored as a single string, with no path checks here.
        /// </summary>
        [JsonProperty(PropertyName = "xc_path")]
        public string FilePath { get; set; }

        /// <summary>
        /// Despite its name, this is one string rather than a list, so a JSON array under
        /// "cardList" fails deserialization.
        /// </summary>
        [JsonProperty(PropertyName = "cardList")]
        public string CardIdList { get; set; }

        #region 新添加
        /// <summary>
        /// 配套关联课件类型
        /// </summary>
        [JsonProperty(PropertyName = "associated_courseware_type")]
        public int AssociatedType { get; set; }
        /// <summary>
        /// 配套关联课件ID
        /// </summary>
        [JsonProperty(PropertyName = "associated_courseware_id")]
        public string AssociatedId { get; set; }
        /// <summary>
        /// 配套关联课件版本号
        /// </summary>
        [JsonProperty(PropertyName = "associated_courseware_version")]
        public int AssociatedVersion { get; set; }
        /// <summary>
        /// 删除状态
        /// </summary>
        [JsonProperty(PropertyName = "s_state")]
        public int State { get; set; }
        /// <summary>
        /// 创建人
        /// </summary>
        [JsonProperty(PropertyName = "s_creator")]
        public string Creator { get; set; }
        /// <summary>
        /// 创建人姓名
        /// </summary>
        [JsonProperty(PropertyName = "s_creator_name")]
        public string CreatorName { get; set; }
        /// <summary>
        /// 创建操作时间
        /// </summary>
        [JsonProperty(PropertyName = "s_create_time")]
        public string CreateTime { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        [JsonProperty(PropertyName = "s_modifier")]
        public string Modifier { get; set; }
        /// <summary>
        /// 修改人姓名
        /// </summary>
        [JsonProperty(PropertyName = "s_modifier_name")]
        public string ModifierName { get; set; }
        /// <summary>
        /// 最后修改时间
        /// </summary>
        [JsonProperty(PropertyName = "s_modifier_time")]
        public string ModifyTime { get; set; }
        /// <summary>
        /// 最后修改时间
        /// </summary>
        [JsonIgnore]
        public DateTime LastModified { get; set; }
        #endregion
        #endregion
    }

}
