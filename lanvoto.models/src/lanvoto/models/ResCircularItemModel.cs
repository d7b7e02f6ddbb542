using SELMELIO.Models;
using SELMELIO.Enums;
using SELMELIO.Utilities;
using System.Windows;

namespace lanvoto.models
{
    /// <summary>
    /// 资源库播放列表
    /// </summary>
    public class ResCircularItemModel : BaseModel
    {
        /// <summary>
        /// 图标大小
        /// </summary>
        public double IconWidth { get; set; }

        /// <summary>
        /// 图标路径
        /// </summary>
        public string IconPath { get; set; }

        /// <summary>
        /// 显示的文本信息
        /// </summary>
        public string DisplayInfo { get; set; }
        /// <summary>
        /// 扩展名
        /// </summary>
        public string FileExtension { get; set; }

        /// <summary>
        /// 批注数据
        /// </summary>
        public SELMELIO.Models.AnnotContentModel Data { get; set; }
    }
}
