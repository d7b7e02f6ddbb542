namespace SELMELIO.Models
{
    /// <summary>
    /// pdf阅读打开的数据参数类
    /// </summary>
    public class OpenPdfParameters
    {
        private bool mEncryptorFlg=true;
        private bool mAddNQRes = true;
        private bool mAddUserRes = true;

        /// <summary>
        /// 打开pdf 的资源ID
        /// </summary>
        public string TextBookID { get; set; }
        /// <summary>
        /// 打开的pdf路径
        /// </summary>
        public string FilePath { get; set; }
        /// <summary>
        /// 打开的指定页码
        /// </summary>
        public int PageNum { get; set; }
        /// <summary>
        /// 用户id
        /// </summary>
        public string UserID { get; set; }

        /// <summary>
        /// 加密
        /// </summary>
        public bool EncryptorFlg { get => mEncryptorFlg; set => mEncryptorFlg = value; }
        /// <summary>
        /// 教材资源添加到NQ
        /// </summary>
        public bool AddNQRes { get => mAddNQRes; set => mAddNQRes = value; }
        /// <summary>
        /// 教材添加到用户资源
        /// </summary>
        public bool AddUserRes { get => mAddUserRes; set => mAddUserRes = value; }
    }
}
