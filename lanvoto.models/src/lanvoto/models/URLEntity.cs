/*
 * Carries a cover URL and three page image URLs. The JsonProperty attributes bind them to the JSON
 * keys head, body1, body2 and body3, so renaming a property leaves the wire format unchanged,
 * while editing an attribute string changes the key that is read and written.
 */
using Newtonsoft.Json;
namespace lanvoto.models
{
    public class URLEntity
    {
        /// <summary>
        /// None of these fields has a default, so any key missing from the JSON leaves its property
        /// null.
        /// </summary>
        private string head;
        private string showImage1;//l_Source_11_FinalUrl
        private string showImage2;//l_Source_10_FinalUrl
        private string showImage3;//l_Source_1_FinalUrl
        /// <summary>
        /// 页面URL,封面
        /// </summary>
        [JsonProperty("head")]
        public string HeadImage
        {
            get { return head; }
            set { head = value; }
        }

        /// <summary>
        /// 页面URL
        /// </summary>
        [JsonProperty("body1")]
        public string ShowImage1
        {
            get { return showImage1; }
            set { showImage1 = value; }
        }

        /// <summary>
        /// 页面URL
        /// </summary>
        [JsonProperty("body2")]
        public string ShowImage2
        {
            get { return showImage2; }
            set { showImage2 = value; }
        }

        /// <summary>
        /// 页面URL
        /// </summary>
        [JsonProperty("body3")]
        public string ShowImage3
        {
            get { return showImage3; }
            set { showImage3 = value; }
        }
    }
}
