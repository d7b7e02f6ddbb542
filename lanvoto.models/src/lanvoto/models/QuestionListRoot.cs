/*
 * Holds one page of a question listing response: a result code, the Question array for that page,
 * and its page number, page size and total count. No attribute renames these properties, so
 * payload keys bind only by matching the property names as written.
 */
namespace lanvoto.models
{
    public class QuestionListRoot
    {
        private int resultOptCode;
        
        /// <summary>
        /// Left null rather than empty when the payload lacks question_list, so iterating it
        /// without a check throws.
        /// </summary>
        private Question[] questionList;
        
        private int pageNo;
        
        private int pageSize;
        
        /// <summary>
        /// Nothing here checks that the array length agrees with page_size or that total_count
        /// covers it; each value is exactly what the payload sent.
        /// </summary>
        private int totalCount;
        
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
        
        public Question[] question_list
        {
            get
            {
                return this.questionList;
            }
            set
            {
                this.questionList = value;
            }
        }
        
        public int page_no
        {
            get
            {
                return this.pageNo;
            }
            set
            {
                this.pageNo = value;
            }
        }
        
        public int page_size
        {
            get
            {
                return this.pageSize;
            }
            set
            {
                this.pageSize = value;
            }
        }
        
        public int total_count
        {
            get
            {
                return this.totalCount;
            }
            set
            {
                this.totalCount = value;
            }
        }
    }
}
