/*
 * Holds a response carrying a result code and a log_list array, reusing Question as the entry type
 * for log records. Unlike QuestionListRoot, it has no paging fields.
 */
namespace lanvoto.models
{
    public class QuestionLogListRoot
    {
        private int resultOptCode;
        
        private Question[] logList;
        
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
        
        public Question[] log_list
        {
            get
            {
                return this.logList;
            }
            set
            {
                this.logList = value;
            }
        }
    }
}
