/*
 * Serializable description of an available update: where to download it, the app name, the new and
 * minimum required versions, a Guid-typed checksum, and a tidied description text.
 */
using System;

namespace IxneRix.updater
{
    /// <summary>  更新的信息 </summary>
    [Serializable]
    public class UpdateInfo
    {
        public string downFileUrl { get; set; }  //然后更新文件路径
        public string AppName { get; set; }
        public string AppVersion { get; set; }
        public string RequiredMinVersion { get; set; }
        public Guid MD5 { get; set; }
        private string _desc;

        public string Desc
        {
            get
            {
                return _desc;
            }
            set
            {
                // Splitting on CR and LF and dropping empty pieces removes blank lines and unifies
                // line endings. For example, "a\r\n\r\nb" becomes "a", NewLine, "b". Assigning
                // null throws.
                _desc = string.Join(Environment.NewLine, value.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
            }
        }
    }

}
