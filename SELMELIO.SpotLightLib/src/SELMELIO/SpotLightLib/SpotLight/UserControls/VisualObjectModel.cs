/*
 * Holds one user drawing: the element placed on the canvas, the two mouse points that define it,
 * its fill brush, its text and its base font size. FillCanvas.UpdateUI rewrites MouseStartPoint
 * and MouseMovePoint for arrows, flips IsFullScreen to record which scale an item is currently
 * drawn at, and scales fonts from TextSize, which defaults to 12. MouseStartPoint defaults to
 * (-1,-1) and Brush to transparent.
 */
using System.Windows;
using System.Windows.Media;

namespace SELMELIO.SpotLightLib.SpotLight.UserControls
{
    /// <summary>
    /// 视觉绘图实体类
    /// </summary>
    public class VisualObjectModel
    {
        /// <summary>
        /// 是长或者宽下
        /// </summary>
        public bool? IsWidth { set; get; }

        /// <summary>
        /// 是否全屏下
        /// </summary>
        public bool IsFullScreen { set; get; }

        /// <summary>
        /// 伸缩比例
        /// </summary>
        public double Scale { set; get; } = 1;

        /// <summary>
        /// 鼠标开始点
        /// </summary>
        public Point MouseStartPoint { set; get; } = new Point(-1, -1);


        /// <summary>
        /// 鼠标移动点
        /// </summary>
        public Point MouseMovePoint { set; get; }
        /// <summary>
        /// 用户操作
        /// </summary>
        public UserDrawOpreateType UserOperate { set; get; }

        /// <summary>
        /// 文字
        /// </summary>
        public string Text { set; get; }

        /// <summary>
        /// 显示对象
        /// </summary>
        public System.Windows.FrameworkElement VisualObject { set; get; }

        private Pen pen = new Pen(new SolidColorBrush(Colors.Green), 2);

        /// <summary>
        /// 画刷
        /// </summary>
        public Brush Brush { set; get; } = new SolidColorBrush(Colors.Transparent);

        /// <summary>
        /// 字体大小
        /// </summary>
        public double TextSize { set; get; } = 12;
    }
}
