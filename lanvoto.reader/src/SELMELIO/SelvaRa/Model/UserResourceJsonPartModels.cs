namespace SELMELIO.SelvaRa.Model
{
    /// <summary>
    /// 用户资源从页面移除时(BaseBookReader.AnnotMenu.cs)发给SAVE_RESOURCE_URL的resList中的一项
    /// </summary>
    public class UserResourceJsonPartModel
    {
        public string ID { get; set; }
        public string ModifyTime { get; set; }
        public string OriTreePos { get; set; }
    }

    /// <summary>
    /// 用户资源改名时(BaseBookReader.AnnotMenu.cs)发给SAVE_RESOURCE_URL的resList中的一项
    /// </summary>
    public class UserResourceJsonPart2Model
    {
        public string ID { get; set; }
        public string ModifyTime { get; set; }
        public string Title { get; set; }
    }

    /// <summary>
    /// 教材页面上的答题区(题目)；AnnotPos为页面坐标的"left,top,right,bottom"
    /// </summary>
    public class TopicContentModel : SELMELIO.Models.BaseModel
    {
        public string TopicId { get; set; }
        public string Tbid { get; set; }
        public int PageNum { get; set; }
        public string AnnotPos { get; set; }
    }
}
