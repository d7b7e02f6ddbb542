/*
 * Extends AppCenterModel with a user ID and an answer-sheet image address, both settable
 * properties.
 */
using SELMELIO.Models;
using Newtonsoft.Json;

namespace SELMELIO.SelvaRa.Model
{
    public class AppToolsModel:AppCenterModel
    {
        /// <summary>
        /// Backing field for ImageSource; it stays null until assigned.
        /// </summary>
        private string mImageSource;
        /// <summary>
        /// 增值工具用户ID
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// 答题卡图片地址
        /// </summary>
        public string ImageSource { get => mImageSource; set => mImageSource = value; }
    }
}
