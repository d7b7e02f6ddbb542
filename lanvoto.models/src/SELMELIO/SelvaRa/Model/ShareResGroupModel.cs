/*
 * Describes one group entry in ShareGroupResModel's list, extending BaseModel with four strings
 * bound to JSON keys and one bool selection flag. The two ID-like keys differ: g_id fills GroupID
 * and id fills GroupRaiseID, so the two properties hold separate values and are not
 * interchangeable when matching entries.
 */
using Newtonsoft.Json;

namespace SELMELIO.SelvaRa.Model {
    /// <summary>
    /// 分组群组 Model
    /// </summary>
    public class ShareResGroupModel : SELMELIO.Models.BaseModel {
        /// <summary>
        /// 群组ID
        /// </summary>
        private string groupID = null;

        /// <summary>
        ///名称
        /// </summary>
        private string name = null;

        /// <summary>
        /// 是否已经选中
        /// </summary>
        private string isGroupChecked = null;

        /// <summary>
        /// 分组 GroupRaiseID
        /// </summary>
        private string groupRaiseID = null;

        /// <summary>
        /// 是否选中
        /// </summary>
        private bool isChecked;

        #region public properties

        /// <summary>
        /// 群组ID
        /// </summary>
        [JsonProperty("g_id")]
        public string GroupID {
            get {
                return this.groupID;
            }
            set {
                this.groupID = value;
            }
        }

        /// <summary>
        /// 名称
        /// </summary>
        [JsonProperty("name")]
        public string Name {
            get {
                return this.name;
            }
            set {
                this.name = value;
            }
        }

        /// <summary>
        /// 是否已经选中
        /// </summary>
        [JsonProperty("r_to_g_id")]
        public string IsGroupChecked {
            // Maps r_to_g_id as a string rather than a bool. ShareTbGroupModel maps t_to_g_id for
            // the same property name.
            get {
                return this.isGroupChecked;
            }
            set {
                this.isGroupChecked = value;
            }
        }

        /// <summary>
        /// 分组 GroupRaiseID
        /// </summary>
        [JsonProperty("id")]
        public string GroupRaiseID {
            get {
                return this.groupRaiseID;
            }
            set {
                this.groupRaiseID = value;
            }
        }

        /// <summary>
        /// 获取设置是否选中
        /// </summary>
        public bool IsChecked {
            // Has no JsonProperty attribute, so any JSON name it gets comes from the serializer's
            // defaults. No code here derives it from IsGroupChecked, so the two can disagree.
            get {
                return this.isChecked;
            }
            set {
                this.isChecked = value;
            }
        }

        #endregion

    }
}
