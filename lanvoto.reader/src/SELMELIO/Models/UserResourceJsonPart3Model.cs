namespace SELMELIO.Models
{
    /// <summary>
    /// 用户资源的锚点移到页面另一位置时(TextbookViewModel)发给SAVE_RESOURCE_URL的resList中的一项：
    /// 位置及其现在所属的章节
    /// </summary>
    public class UserResourceJsonPart3Model
    {
        public string ID { get; set; }
        public string ModifyTime { get; set; }
        public string OriTreePos { get; set; }
        public string OriTreeCode { get; set; }
        public string OriTreeName { get; set; }
        public string Keywords { get; set; }
    }
}
