/*
 * Holds a response envelope made of a numeric result code and an array of TextbookAuditList
 * entries. Neither property carries a JsonProperty attribute, so the payload keys must match the
 * property names _APP_RESULT_OPT_CODE and textbook_list.
 */
namespace lanvoto.models
{
    public class AuditViewRoot
    {
        private int resultOptCode;
        
        private TextbookAuditList[] textbookList;
        
        public int _APP_RESULT_OPT_CODE
        {
            get
            {
                return this.resultOptCode;
            }
            set
            {
                this.resultOptCode = value;
            }
        }
        
        public TextbookAuditList[] textbook_list
        {
            get
            {
                return this.textbookList;
            }
            set
            {
                this.textbookList = value;
            }
        }
    }
}
