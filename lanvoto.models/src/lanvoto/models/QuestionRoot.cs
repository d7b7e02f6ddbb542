/*
 * Wraps one Question together with an integer result option code.
 */
namespace lanvoto.models
{
    public class QuestionRoot
    {
        public int _APP_RESULT_OPT_CODE { get; set; }
        public Question question { get; set; }
    }
}
