namespace SELMELIO.Models
{
    /// <summary>
    /// A user resource in the resList sent to SAVE_RESOURCE_URL when its anchor moves to another page place
    /// (TextbookViewModel): position and the chapter it now belongs to.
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
