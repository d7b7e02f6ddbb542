/*
 * Top-level textbook audit result whose property names match the JSON keys directly, holding
 * chapter nodes as AuditView plus other_list entries with state and type.
 */
namespace lanvoto.models
{
    public class TextbookAuditList
    {
        public string id { get; set; }
        public string name { get; set; }
        public int state { get; set; }
        public AuditView[] chapter_list { get; set; }
        public Other_List[] other_list { get; set; }
    }
    public class Other_List
    {
        public int state { get; set; }
        public int type { get; set; }
        public string type_name { get; set; }
    }
}
