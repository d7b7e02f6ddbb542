namespace SELMELIO.SelvaRa.Model
{
    /// <summary>
    /// A user resource in the resList sent to SAVE_RESOURCE_URL when it is taken off its page (BaseBookReader.6.cs).
    /// </summary>
    public class UserResourceJsonPartModel
    {
        public string ID { get; set; }
        public string ModifyTime { get; set; }
        public string OriTreePos { get; set; }
    }

    /// <summary>
    /// A user resource in the resList sent to SAVE_RESOURCE_URL when it is renamed (BaseBookReader.6.cs).
    /// </summary>
    public class UserResourceJsonPart2Model
    {
        public string ID { get; set; }
        public string ModifyTime { get; set; }
        public string Title { get; set; }
    }

    /// <summary>
    /// An answer area (topic) on a textbook page; AnnotPos is "left,top,right,bottom" in page coordinates.
    /// </summary>
    public class TopicContentModel : SELMELIO.Models.BaseModel
    {
        public string TopicId { get; set; }
        public string Tbid { get; set; }
        public int PageNum { get; set; }
        public string AnnotPos { get; set; }
    }
}
