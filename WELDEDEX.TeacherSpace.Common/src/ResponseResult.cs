/*
 * Result wrapper whose Code 0 and Message "success" stand for success until SetError marks it as
 * failed.
 */
namespace WELDEDEX.TeacherSpace.Common
{
    public class ResponseResult<T>
    {
        public ResponseResult()
        {
            Code = 0;
            Message = "success";
        }

        public void SetError(string message="")
        {
            // Only the first failure counts: Code becomes -1 only while it is still 0, and Message
            // is replaced only while it is still success, with blank text turned into a default
            // unknown-error message.
            if (Code == 0)
            {
                Code = -1;
            }
            if (Message=="success") {
                if (string.IsNullOrWhiteSpace(message))
                {
                    message = "未知异常";
                }
                Message = message;
            }
        }

        public int Code { get; set; }
        public string Message { get; set; }
        public T Result { get; set; }
    }
}
