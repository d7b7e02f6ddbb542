namespace lanvoto.utility.Common
{
    /// <summary>
    /// 文件类型注册信息
    /// </summary>
    public class FileTypeRegInfo
    {
        public string ExtName { get; set; }

        public string ClassId { get; set; }

        public string FriendlyName { get; set; }

        public string DefaultIcon { get; set; }

        public string DllPath { get; set; }
    }
}
