/*
 * Holds a resource id and a book id, both defaulting to empty, plus an embedded flag.
 */
namespace lanvoto.reader.TextbookUtils
{
    public class BookResAnalyticsData
    { 
        public string ResId { get; set; } = string.Empty;

        public string BookId { get; set; } = string.Empty;

        public bool IsEmbeddedRes { get; set; } 
    }
}
