/*
 * Event data carrying a horizontal and a vertical offset. The constructor only stores both values,
 * with no range limits or validation.
 */
using System;

namespace SELMELIO.SpotLightLib.SpotLight.UserControls
{
    /// <summary>
    /// 笔迹移动的偏移量
    /// </summary>
    public class MouseOffsetEventArg : EventArgs
    {
        /// <summary>
        /// x方向偏移量
        /// </summary>
        public double OffsetX { get; set; }
        /// <summary>
        /// y方向偏移量
        /// </summary>
        public double OffsetY { get; set; }

        public MouseOffsetEventArg(double offsetX, double offsetY)
        {
            this.OffsetX = offsetX;
            this.OffsetY = offsetY;
        }
    }
}
