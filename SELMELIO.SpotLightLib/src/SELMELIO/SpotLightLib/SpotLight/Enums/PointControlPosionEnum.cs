/*
 * The eight handle points of a rectangle, listed clockwise from the top-left corner, with values 0
 * to 7.
 */
namespace SELMELIO.SpotLightLib.SpotLight.Enums
{
    /// <summary>
    /// 矩形控件点位置
    /// </summary>
    public enum PointControlPosionEnum
    {
        LeftTopCorner,   //左上角
        TopMiddle,       //正上
        RightTopCorner,  //右上角
        RightMiddle,     //右中
        RightBottomCorner,  //右下角
        BottomMiddle,  //下中
        LeftBottomCorner, //左下
        LeftMiddle       //左中
    }
}
