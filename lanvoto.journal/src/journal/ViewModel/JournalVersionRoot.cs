/*
 * Version records, each pairing an id with publication and resource version numbers and a
 * local-storage flag, gathered in an array.
 */
namespace lanvoto.journal.ViewModel
{
    public class JournalVersionRoot
    {
        public JournalVersion[] Property1 { get; set; }
    }


    public class JournalVersion
    {
        public string id { get; set; }

        public int periodical_vertion { get; set; }

        public int resources_vertion { get; set; }

        public bool isLocal { get; set; }
    }
}
