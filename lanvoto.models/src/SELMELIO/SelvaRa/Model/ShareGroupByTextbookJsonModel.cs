/*
 * Holds the top-level JSON reply that lists share groups by textbook, as Newtonsoft.Json reads it
 * through fixed key names. Every property is a plain get/set over a private field that starts
 * null, so any key missing from the JSON leaves its property null. The group entries are
 * ShareTbGroupModel objects, and the count is kept as a string.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SELMELIO.SelvaRa.Model {
    /// <summary>
    /// JSON最外层封装
    /// </summary>
    public class ShareGroupByTextbookJsonModel {
        /// <summary>
        /// 范围
        /// </summary>
        private string rangeType = null;

        /// <summary>
        /// 分组列表
        /// </summary>
        private List<ShareTbGroupModel> groupList = null;

        /// <summary>
        /// 分组数量
        /// </summary>
        private string friendCount = null;

        /// <summary>
        /// 结果
        /// </summary>
        private string result = null;

        #region public properties

        /// <summary>
        /// 范围
        /// </summary>
        [JsonProperty("rangeType")]
        public string RangeType {
            get {
                return this.rangeType;
            }
            set {
                this.rangeType = value;
            }
        }

        /// <summary>
        /// 分组列表
        /// </summary>
        [JsonProperty("tbList")]
        public List<ShareTbGroupModel> GroupList {
            // The JSON key is tbList, not groupList, so changing the attribute stops the entries
            // being read. A missing key leaves this null rather than an empty list.
            get {
                return this.groupList;
            }
            set {
                this.groupList = value;
            }
        }

        /// <summary>
        /// 分组数量
        /// </summary>
        [JsonProperty("friendCount")]
        public string FriendCount {
            get {
                return this.friendCount;
            }
            set {
                this.friendCount = value;
            }
        }

        /// <summary>
        /// 操作代码
        /// </summary>
        [JsonProperty("_APP_RESULT_OPT_CODE")]
        public string Result {
            get {
                return this.result;
            }
            set {
                this.result = value;
            }
        }
        #endregion
    }
}
