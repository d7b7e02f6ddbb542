/*
 * Plain data holders for a result code and a list of textbook ids with integer states.
 */
using Newtonsoft.Json;

namespace lanvoto.books.ViewModel
{
    public class BookStateRoot
    {
        public int _APP_RESULT_OPT_CODE { get; set; }

        public TextbookState_List[] textbook_list { get; set; }


    }
    public class TextbookState_List
    {
        public string id { get; set; }

        public int state { get; set; }
    }
}
