/*
 * Holds one resource-type option for display: its shown text, its checked state and its id, each
 * kept in a plain backing field whose setter assigns directly and raises no change notification of
 * its own.
 */
namespace SELMELIO.SelvaRa.Model
{

    /// <summary>
    /// 资源类型模型
    /// </summary>
    public class ZyTypeModel : SELMELIO.Models.BaseModel
    {
        private string mShowText;
        /// <summary>
        /// 展示文本
        /// </summary>
        public string ShowText
        {
            get { return this.mShowText; }
            set { this.mShowText = value; }
        }
        /// <summary>
        /// Starts false until set; nothing in this class ties one option's flag to any other
        /// option's.
        /// </summary>
        private bool mIsChecked;
        /// <summary>
        /// 是否被选中
        /// </summary>
        public bool IsChecked
        {
            get { return this.mIsChecked; }
            set { this.mIsChecked = value; }
        }

        private string mId;
        /// <summary>
        /// 资源类型ID
        /// </summary>
        public string Id
        {
            get { return this.mId; }
            set { this.mId = value; }
        }
    }
}
