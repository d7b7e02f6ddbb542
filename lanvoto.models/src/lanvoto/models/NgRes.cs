/*
 * Describes one nonconforming resource, as found in a chapter's ng_res array, and maps the JSON
 * keys id, position, title and page onto properties whose C# names differ.
 */
using Newtonsoft.Json;
using System;

namespace lanvoto.models
{
    /// <summary>
    /// 不合格资源实体类
    /// </summary>
    public class NgRes : SELMELIO.Models.BaseModel
    {
        private string id;
        private string position;
        private string title;
        /// <summary>
        /// Nullable so that an absent page stays distinct from page 0.
        /// </summary>
        private Nullable<int> page;

        /// <summary>
        /// 资源ID
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string ResId
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }
        /// <summary>
        /// 位置信息,例如:"14和15之间"
        /// </summary>
        [JsonProperty(PropertyName = "position")]
        public string Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
            }
        }
        /// <summary>
        /// 资源名称
        /// </summary>
        [JsonProperty(PropertyName = "title")]
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }
        /// <summary>
        /// 页码
        /// </summary>
        [JsonProperty(PropertyName = "page", NullValueHandling = NullValueHandling.Ignore)]
        public Nullable<int> PageNum
        {
            // Because of NullValueHandling.Ignore, a null PageNum is left out of serialized JSON
            // instead of being written as a null page, and a null page in incoming JSON is
            // skipped, so PageNum stays null.
            get
            {
                return page;
            }
            set
            {
                page = value;
            }
        }
    }
}
