/*
 * Carries one menu entry's icon, label, target page, notice badge count and flags, and icon font
 * size.
 */
using SELMELIO.Enums;
using SELMELIO.Models;

namespace SELMELIO.SelvaRa.Model
{
    /// <summary>
    /// 菜单模型
    /// </summary>
    public class MenuItemModel : BaseModel
    {
        public string Icon { get; set; }
        public string Content { get; set; }
        public MainMenuEnums PageIndex { get; set; }
        public int NoticeCount { get; set; }
        public bool IsShowNoticeCount { get; set; }
        public bool IsMenuEnnabled { get; set; }
        public int IconFontSize { get; set; }

        /// <summary>
        /// Font size is 22 unless given; notice count and both flags stay 0 and false until set.
        /// </summary>
        public MenuItemModel(string strIcon, string strConent, MainMenuEnums menuPageIndex, int iconFontSize = 22)
        {
            Icon = strIcon;
            Content = strConent;
            PageIndex = menuPageIndex;
            IconFontSize = iconFontSize;
        }
    }
}
