/*
 * Holds one preset resource record read from a JSON list reply, mapping the reply's field names
 * onto resource, chapter, file and content-type properties. Because the class is opt-in, Json.NET
 * reads and writes only the properties that carry a JsonProperty name.
 */
using Newtonsoft.Json;

namespace SELMELIO.SelvaRa.Model
{
    [JsonObject(MemberSerialization.OptIn)]
    public class PresetResDataModel : SELMELIO.Models.BaseModel
    {
        private string mResTitle;
        [JsonProperty("id")]
        public string ResId { get; set; }
        private string mResFileExt;
        private string mResFileType;
        private string mResFileTypeName;
        [JsonProperty("title")]
        public string ResTitle { get; set; }
        private string mResId;
        [JsonProperty("ori_tree_code")]
        public string ChapterId { get;set; }
        [JsonProperty("file_path")]
        public string FilePath { get; set; }
        private string mFilePath;
        [JsonProperty("ex_zynrlx")]
        public string ResContentType { get; set; }
        [JsonProperty("ex_zynrlx_name")]
        public string ResContentName { get; set; }
        [JsonProperty("file_format")]
        public string ResFileExt { get; set; }
        [JsonProperty("dzwjlx")]
        public string ResFileType { get; set; }
        [JsonProperty("dzwjlx_name")]
        public string ResFileTypeName { get; set; }
        private string mFileSize;
        private string mResContentType;
        private string mResContentName;
        private string mPosTypeName;
        /// <summary>
        /// Neither this nor ResImage has a JsonProperty attribute, so under opt-in rules both stay
        /// unset after deserialization and are left out of serialized output.
        /// </summary>
        public string PosTypeName { get; set; }

        private string mChapterId;
        private string mResImage;
        public string ResImage { get; set; }
    }
}
