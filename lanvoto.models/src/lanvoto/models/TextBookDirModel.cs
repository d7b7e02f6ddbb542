using System.Collections.Generic;

namespace lanvoto.models
{
    /// <summary>
    /// 教材目录 (BookInfoUrl 的返回): 册 → 单元 → 课
    /// </summary>
    public class TextBookDirModel
    {
        public List<TextBookDirNode> tBook { get; set; } = new List<TextBookDirNode>();
    }

    public class TextBookDirNode
    {
        public string tId { get; set; }
        public string tLabel { get; set; }
        public string tUrl { get; set; }
        public List<TextBookDirNode> tChildren { get; set; } = new List<TextBookDirNode>();
    }
}
