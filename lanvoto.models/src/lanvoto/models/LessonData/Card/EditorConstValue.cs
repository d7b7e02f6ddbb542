namespace lanvoto.models.LessonData.Card
{
    /// <summary>
    /// 常量定义
    /// </summary>
    public class EditorConstValue
    {
        /// 底板规格后及其固定，定义成为常量
        /// <summary>
        /// 卡片的default高度
        /// </summary>
        public const double CARD_HEIGHT = 54;
        /// <summary>
        /// 卡片的default宽度
        /// </summary>
        public const double CARD_WIDTH = 96;
        /// <summary>
        /// 卡片的协议占比
        /// </summary>
        public const double CARD_SCALE = 10;

        /// <summary>
        /// 当前的备课页为：常规资源
        /// </summary>
        public const double CURRENT_VERSION = 1;
    }
}
