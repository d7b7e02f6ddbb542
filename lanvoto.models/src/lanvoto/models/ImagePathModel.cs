/*
 * Holds a single image path and calls BaseModel's RaisePropertyChanged with "ImagePath" on every
 * assignment, even an unchanged one.
 */
using SELMELIO.Models;

namespace lanvoto.models
{
    /// <summary>
    /// 文本资源中插入的图片路径
    /// </summary>
    public class ImagePathModel : BaseModel
    {
        private string imagePath;
        /// <summary>
        /// 要打开的图片路径
        /// </summary>
        public string ImagePath
        {
            get { return imagePath; }
            set { imagePath = value; RaisePropertyChanged("ImagePath"); }
        }
    }
}
