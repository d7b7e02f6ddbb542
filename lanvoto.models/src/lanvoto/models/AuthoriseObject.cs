namespace lanvoto.models
{
    /// <summary>
    /// 授权对象
    /// </summary>
    public class AuthoriseObject
    {
        public int returnFlag { get; set; }
       
        /// <summary>
        /// app传参
        /// 授权结果码
        /// </summary>
        public int _APP_RESULT_OPT_CODE { get; set; }
    }
}
