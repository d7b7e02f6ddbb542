/*
 * Extends the textbook record with per-user download flags, listing and audit states, and details
 * for the textbook center, and can copy itself.
 */
using SELMELIO.Models;

namespace lanvoto.models
{
    /// <summary>
    /// 获取教材中心数据对象
    /// </summary>
    public class TextbookCenterModel : TransferTextbookModel
    {
        /// <summary>
        /// 是否当前用户有下载权限
        /// </summary>
        public bool IsHasDownloadAccess { get; set; }
        /// <summary>
        /// 是否当前用户已下载
        /// </summary>
        public bool IsHasDownload { get; set; }
        /// <summary>
        /// 上下架状态
        /// </summary>
        public int Show { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        public int AuditState { get; set; }

        // 教材中心中书的详情(大小以字节计)，由插件的ReaderService填写
        public long BookSize { get; set; }
        /// <summary>
        /// Like BookSize, a 64-bit count, so sizes above 2 GB fit.
        /// </summary>
        public long ResSize { get; set; }
        /// <summary>
        /// These plain properties have no JsonProperty, so JSON uses their own names.
        /// </summary>
        public string Content { get; set; }
        public string ED { get; set; }
        public string Series { get; set; }
        public string SubHeading { get; set; }
        public string ModifyTime { get; set; }

        /// <summary>
        /// 克隆自身对像
        /// </summary>
        /// <returns></returns>
        public TextbookCenterModel Clone()
        {
            // MemberwiseClone makes a shallow copy, so setting Show on the copy leaves the
            // original unchanged, while any mutable objects inherited from TransferTextbookModel
            // stay shared.
            return (TextbookCenterModel)this.MemberwiseClone();
        }
    }
}
