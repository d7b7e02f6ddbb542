using System.Drawing;

namespace SELMELIO.Reader.Wrapper
{
    /// <summary>
    /// 阅读器上的鼠标操作：其下的页面、该页上的点（PDF 点）和屏幕上的点。
    /// 处理程序设置 IsHandled 可阻止阅读器自身的处理（选择、拖动）
    /// </summary>
    public class FoxitMouseEventArgs : System.EventArgs
    {
        public int PageIndex { get; set; }

        public PointF PagePos { get; set; }

        public Point ScreenPos { get; set; }

        public int Clicks { get; set; }

        public bool IsHandled { get; set; }
    }

    /// <summary>
    /// 阅读器上的触摸（或笔）操作；TouchCount 为按下的手指数，PageWidth 为所触页面的宽度
    /// </summary>
    public class FoxitTouchEventArgs : FoxitMouseEventArgs
    {
        public int TouchCount { get; set; }

        public float PageWidth { get; set; }
    }

    /// <summary>
    /// 重绘后左页在视图中的可见部分（PDF 点，y 向上）及该页的尺寸
    /// </summary>
    public class FoxitDrawEventArgs : System.EventArgs
    {
        public int PageIndex { get; set; }

        public float Left { get; set; }

        public float Top { get; set; }

        public float Right { get; set; }

        public float Bottom { get; set; }

        public int ActualPageWidth { get; set; }

        public int ActualPageHeight { get; set; }
    }
}
