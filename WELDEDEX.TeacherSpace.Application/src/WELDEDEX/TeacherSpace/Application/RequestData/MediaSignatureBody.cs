namespace WELDEDEX.TeacherSpace.Application.RequestData
{
    /// <summary>
    /// 签名URL格式化输出
    /// </summary>
    public class MediaSignatureBody
    {
        /// <summary>
        /// 文件ID
        /// </summary>
        public string FileId { get; set; }

        /// <summary>
        /// 签名URL
        /// </summary>
        public string SignedUrl { get; set; }
    }
}
