/*
 * Event data holding a start and an end point. Both default to (-1, -1), and the constructor
 * overwrites them with the points it is given.
 */
using System;
using System.Windows;

namespace SELMELIO.SpotLightLib.SpotLight.View
{
    /// <summary>
    /// 全局截屏事件参数
    /// </summary>
    public class FullScreenEventArgs : EventArgs
    {
        /// <summary>
        /// 开始位置点
        /// </summary>
        public Point StartPoint { set; get; } = new Point(-1, -1);

        /// <summary>
        /// 结束位置
        /// </summary>
        public Point EndPoint { set; get; } = new Point(-1, -1);

        /// <summary>
        /// 全局截屏事件参数构造函数
        /// </summary>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        public FullScreenEventArgs(Point startPoint, Point endPoint)
        {
            // No order is enforced between the two points, so the start may lie to the right of or
            // below the end.
            this.StartPoint = startPoint;
            this.EndPoint = endPoint;
        }
    }
}
