/*
 * Holds one shared book record from JSON, mapping user, tree, organization, score, subscription
 * and link fields onto properties. Without an opt-in attribute, Json.NET handles every public
 * property, and properties lacking a JsonProperty name use their own names.
 */
using Newtonsoft.Json;

namespace SELMELIO.SelvaRa.Model
{
    public class ShareBookDataModel : SELMELIO.Models.BaseModel
    {
        private string mid;
        /// <summary>
        /// Has no JsonProperty name, so it is read and written under its own name, ID.
        /// </summary>
        public string ID { get; set; }
        [JsonProperty("user_id")]
        public string SubscribeID { get; set; }
        private string mSubscribeID;
        [JsonProperty("user_name")]
        public string SubscribeName { get; set; }
        private string mSubscribeName;
        [JsonProperty("ctree_id")]
        public string TextBookID { get; set; }
        private string mTextBookID;
        [JsonProperty("ctree_name")]
        public string TextBookName { get; set; }
        private string mTextBookName;
        [JsonProperty("org_name")]
        public string OrgName { get; set; }
        private string mOrgName;
        [JsonProperty("score")]
        public string Score { get; set; }
        private string mScore;
        /// <summary>
        /// The subscription flag and count must be JSON integers, unlike Score, which is kept as a
        /// string.
        /// </summary>
        [JsonProperty("is_sub")]
        public int IsSubscribe { get; set; }
        private int mIsSubscribe;
        [JsonProperty("from_area")]
        public string SourceArea { get; set; }
        private string mSourceArea;
        [JsonProperty("sub_count")]
        public int SubCount { get; set; }
        private int mSubCount;
        [JsonProperty("s_create_time")]
        public string Time { get; set; }
        private string mTime;
        [JsonProperty("fdf_url")]
        public string FdfUrl { get; set; }
        private string mFdfUrl;
        [JsonProperty("sub_heading")]
        public string SubHeading { get; set; }
        private string mSubHeading;
 
        /// <summary>
        /// IsFdfOpened and ImageSource have no JSON names but are still serialized under their own
        /// names.
        /// </summary>
        public int IsFdfOpened { get; set; }
        private int mIsFdfOpened;
        public string ImageSource { get; set; }
        private string mImageSource;
    }

}
