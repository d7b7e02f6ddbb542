/*
 * Serves as a Newtonsoft.Json binding target for a textbook reply. Each public property wraps a
 * private field and is pinned to a fixed JSON key through JsonProperty, so renaming a property
 * does not change the key it reads or writes.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace lanvoto.utility.Common
{
    public class BookRelysRootobject
    {
        private Textbook _textbook;
        private string _preview;
        /// <summary>
        /// These two lists, filePC and fileMobie are typed only as object, so their JSON content
        /// binds without a fixed shape.
        /// </summary>
        private object[] _catalogList;
        private object[] _chapterList;
        private object _filePC;
        private int _appResultOptCode;
        private object _fileMobie;

        [JsonProperty("textbook")]
        public Textbook textbook { get => _textbook; set => _textbook = value; }
        [JsonProperty("preview")]
        public string preview { get => _preview; set => _preview = value; }
        [JsonProperty("catalogList")]
        public object[] catalogList { get => _catalogList; set => _catalogList = value; }
        [JsonProperty("chapterList")]
        public object[] chapterList { get => _chapterList; set => _chapterList = value; }
        [JsonProperty("filePC")]
        public object filePC { get => _filePC; set => _filePC = value; }
        /// <summary>
        /// The key keeps its leading underscore and upper case, and the property uses the same
        /// name.
        /// </summary>
        [JsonProperty("_APP_RESULT_OPT_CODE")]
        public int _APP_RESULT_OPT_CODE { get => _appResultOptCode; set => _appResultOptCode = value; }
        [JsonProperty("fileMobie")]
        public object fileMobie { get => _fileMobie; set => _fileMobie = value; }
    }
  
}
