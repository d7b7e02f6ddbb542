/*
 * Holds a group result reply: a result code, a list of ShareResGroupModel entries, a range value
 * and a count, each bound by Newtonsoft.Json to a fixed key. Reference members start null and the
 * count starts 0, so absent keys leave those defaults.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SELMELIO.SelvaRa.Model {
    /// <summary>
    /// 分组结果 Model
    /// </summary>
    public class ShareGroupResModel {
        /// <summary>
        /// 结果代码
        /// </summary>
        private string result = null;

        /// <summary>
        /// 分组列表
        /// </summary>
        private List<ShareResGroupModel> resList = null;

        /// <summary>
        /// 筛选范围
        /// </summary>
        private string rangeType = null;

        /// <summary>
        ///获取分组数量
        /// </summary>
        private int friendCount = 0;

        #region public properties

        /// <summary>
        /// 结果代码
        /// </summary>
        [JsonProperty("_APP_RESULT_OPT_CODE")]
        public string Result {
            // Reads the _APP_RESULT_OPT_CODE key, the same key that
            // ShareGroupByTextbookJsonModel.Result uses.
            get {
                return this.result;
            }
            set {
                this.result = value;
            }
        }

        /// <summary>
        /// 分组列表
        /// </summary>
        [JsonProperty("resList")]
        public List<ShareResGroupModel> ResList {
            get {
                return this.resList;
            }
            set {
                this.resList = value;
            }
        }

        /// <summary>
        /// 筛选范围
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
        /// 获取分组数量
        /// </summary>
        [JsonProperty("friendCount")]
        public int FriendCount {
            // This is an int, unlike the string FriendCount in ShareGroupByTextbookJsonModel. A
            // JSON value that cannot convert to an integer fails deserialization. A missing key
            // reads as 0, which looks the same as an explicit zero.
            get {
                return this.friendCount;
            }
            set {
                this.friendCount = value;
            }
        }

        #endregion
    }
}
