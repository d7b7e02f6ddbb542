namespace SELMELIO.SpotLightLib.SpotLight.UserControls
{

    /// <summary>
    /// 用户绘制操作类型
    /// </summary>
    public enum UserDrawOpreateType
    {
        /// <summary>
        /// 默认未指定
        /// </summary>
        None,
        /// <summary>
        /// 抽象的绘制基类标记
        /// </summary>
        DrawBase,
        /// <summary>
        /// 绘制矩形
        /// </summary>
        DrawRect,
        /// <summary>
        /// 绘制圆形
        /// </summary>
        DrawEllipse,
        /// <summary>
        /// 绘制线条
        /// </summary>
        DrawFreeLine,
        /// <summary>
        ///  绘制文本
        /// </summary>
        DrawText,
        /// <summary>
        /// 更新全部
        /// </summary>
        UpdateAll,

        /// <summary>
        ///绘制箭头
        /// </summary>
        DrawArrow
    }
}
