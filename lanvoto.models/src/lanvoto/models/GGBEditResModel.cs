/*
 * Describes one ggb resource for Newtonsoft.Json: its id, download URL, preview image path and
 * embed flag. The local file path is kept in LocalGGB, which is marked JsonIgnore and so never
 * written to or read from the JSON.
 */
using Newtonsoft.Json;

namespace lanvoto.models
{
    public class GGBEditResModel
    {     
        /// <summary>
        /// ggb资源的唯一ID
        /// </summary>
        string gGBId;
        public string GGBId
        {
            get { return gGBId; }
            set { gGBId = value; }
        }

        /// <summary>
        /// ggb资源的下载地址
        /// </summary>
        string gGBUrl;
        public string GGBUrl
        {
            get { return gGBUrl; }
            set { gGBUrl = value; }
        }
        
        /// <summary>
        /// 效果图路径
        /// </summary>
        string thumbUrl;
        public string ThumbUrl
        {
            get { return thumbUrl; }
            set { thumbUrl = value; }
        }

        /// <summary>
        /// 是否嵌入式应用程序
        /// 0 否  1 是
        /// </summary>
        bool isEmbedResource;
        /// <summary>
        /// A bool, where false stands for the documented 0 and true for 1.
        /// </summary>
        public bool IsEmbedResource
        {
            get { return isEmbedResource; }
            set { isEmbedResource = value; }
        }

        /// <summary>
        /// 本地ggb资源的路径
        /// </summary>
        string lcColorpenceBookPath;
        /// <summary>
        /// The JSON ignores it, so the differently named backing field has no effect on
        /// serialization.
        /// </summary>
        [JsonIgnore]
        public string LocalGGB
        {
            get { return lcColorpenceBookPath; }
            set { lcColorpenceBookPath = value; }
        }

    }
}
