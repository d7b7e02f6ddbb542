/*
 * Holds the header metadata of a resource package: the package, user, book and chapter ids, the
 * creation time and a version number, each a plain get/set property. HeaderLength is the header's
 * byte count, including the leading 4 bytes, and is kept out of JSON by JsonIgnore. PackageStream
 * uses HeaderLength as the offset where content starts. Ext is read from configuration once, when
 * the class is first used.
 */
using Newtonsoft.Json;
using System;

namespace lanvoto.utility.Package
{
    /// <summary>
    /// 资源包文件头.
    /// </summary>
    public class PackageMeta
    {
        #region 数据成员

        /// <summary>
        /// A PackageMeta created with new has null ids, version 0 and HeaderLength 0, so a stream
        /// wrapped with it starts its content at byte 0.
        /// </summary>
        private string pkgId;

        private DateTime createTime;

        private string userId;

        private int version;

        private string bookId;

        private string chapterId;

        #endregion

        #region 属性

        /// <summary>
        /// 资源包ID.
        /// </summary>
        public string PkgId
        {
            get { return pkgId; }
            set { pkgId = value; }
        }

        /// <summary>
        /// 资源包创建时间.
        /// </summary>
        public DateTime CreateTime
        {
            get { return createTime; }
            set { createTime = value; }
        }

        /// <summary>
        /// 创作用户ID.
        /// </summary>
        public string UserId
        {
            get { return userId; }
            set { userId = value; }
        }

        /// <summary>
        /// 资源包的版本号
        /// </summary>
        public int Version
        {
            get { return version; }
            set { version = value; }
        }

        /// <summary>
        /// 书本ID
        /// </summary>
        public string BookId
        {
            get { return bookId; }
            set { bookId = value; }
        }

        /// <summary>
        /// 所属章节。
        /// </summary>
        public string ChapterId
        {
            get { return chapterId; }
            set { chapterId = value; }
        }

        /// <summary>
        /// 文件头长度，包括前面的4个字节。
        /// </summary>
        [JsonIgnore]
        public int HeaderLength { get; set; }

        #endregion

        #region 其他成员

        /// <summary>
        /// 文件头后缀.
        /// </summary>
        [JsonIgnore]
        public static readonly string Ext = AvatarConfigMgr.GetConfigValue("LANTEVAN_AVATAR_PKG_HEADER_EXT");
        #endregion
    }
}
