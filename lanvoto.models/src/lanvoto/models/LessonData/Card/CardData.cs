/*
 * Holds one card of a lesson: a title, the editor items shown on its front and on its back, and
 * image references for the front background and the flip side. Size and scale are not stored per
 * card but read from the fixed values in EditorConstValue. DeepClone gives a copy whose item lists
 * can be changed without touching the original's lists.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace lanvoto.models.LessonData.Card
{
    /// <summary>
    /// 卡片
    /// </summary>
    public class CardData
    {
        private string _title;
        private List<EditorItem> _front;
        private List<EditorItem> _back;
        private string _ReverseBackGround;
        private string _FrontBackGround;
        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }
        /// <summary>
        /// 前端
        /// </summary>
        public List<EditorItem> Front
        {
            get { return _front; }
            set { _front = value; }
        }
        /// <summary>
        /// 后端
        /// </summary>
        public List<EditorItem> Back
        {
            get { return _back; }
            set { _back = value; }
        }
        /// <summary>
        /// 高度
        /// </summary>
        public double Height
        {
            // Read-only and the same for every card: 54 high, 96 wide, scale 10. There is no
            // setter, so nothing assigned to a card can change them.
            get { return EditorConstValue.CARD_HEIGHT; }
        }
        /// <summary>
        /// 宽度
        /// </summary>
        public double Width
        {
            get { return EditorConstValue.CARD_WIDTH; }
        }
        /// <summary>
        /// 缩放
        /// </summary>
        public double Scale
        {
            get { return EditorConstValue.CARD_SCALE; }
        }
        /// <summary>
        /// 翻转图片
        /// </summary>
        public string Reversekgound
        {
            get { return _ReverseBackGround; }
            set { _ReverseBackGround = value; }
        }

        /// <summary>
        /// 前端的背景图
        /// </summary>
        public string FrontBackgound
        {
            get { return _FrontBackGround; }
            set { _FrontBackGround = value; }
        }

        /// <summary>
        /// 深度复制
        /// </summary>
        /// <returns></returns>
        public CardData DeepClone()
        {
            // MemberwiseClone copies the title and background strings as they are. Only the two
            // lists get new List instances below, and those hold the same EditorItem objects.
            // Adding or removing an item in the clone leaves the original alone, but editing an
            // item shows through both.
            CardData clone = this.MemberwiseClone() as CardData;
            if (_front != null) clone._front = new List<EditorItem>(_front);
            if (_back != null) clone._back = new List<EditorItem>(_back);
            return clone;
        }
    }
}
