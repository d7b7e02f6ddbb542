/*
 * Eight resize handle spots, clockwise from the top-left; None comes first, so it is the default.
 */
namespace ZenlaNix
{
    /// <summary>
    /// 缩放控制点的位置
    /// </summary>
    internal enum ResizeThumbPlacement
    {
        None,

        LeftTop,

        TopCenter,

        RightTop,

        RightCenter,

        RightBottom,

        BottomCenter,

        LeftBottom,

        LeftCenter
    }
}
