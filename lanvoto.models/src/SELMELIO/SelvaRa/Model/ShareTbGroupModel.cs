/*
 * Describes one textbook group entry in ShareGroupByTextbookJsonModel's tbList. It extends
 * BaseModel with id, name and check-state strings bound to JSON keys, plus an unbound bool flag.
 */
using Newtonsoft.Json;
namespace SELMELIO.SelvaRa.Model {
    /// <summary>
    /// 课本分组群
    /// </summary>
    public class ShareTbGroupModel : SELMELIO.Models.BaseModel {
        /// <summary>
        /// Backs Id, which reads the g_id key rather than id, matching GroupID in
        /// ShareResGroupModel.
        /// </summary>
        private string id = null;
        private string name = null;
        private string isGroupChecked = null;
        /// <summary>
        /// Starts false, and no code here sets it from isGroupChecked.
        /// </summary>
        private bool isChecked;

        /// <summary>
        /// 群组ID
        /// </summary>
        [JsonProperty("g_id")]
        public string Id {
            get {
                return this.id;
            }
            set {
                this.id = value;
            }
        }

        /// <summary>
        /// 群组 名称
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
        [JsonProperty("t_to_g_id")]
        public string IsGroupChecked {
            // Reads t_to_g_id as a string; a missing key leaves it null.
            get {
                return this.isGroupChecked;
            }
            set {
                this.isGroupChecked = value;
            }
        }
        /// <summary>
        /// 获取设置是否选中
        /// </summary>
        public bool IsChecked {
            get {
                return this.isChecked;
            }
            set {
                this.isChecked = value;
            }
        }
    }
}
