using System.Drawing;

namespace SELMELIO.Reader.Wrapper
{
    /// <summary>
    /// A mouse action on the reader: the page under it, the point on that page (PDF points) and on the screen.
    /// A handler sets IsHandled to keep the reader's own handling (selection, dragging) from running.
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
    /// A touch (or pen) action on the reader; TouchCount is the number of fingers down, PageWidth the width of the touched page.
    /// </summary>
    public class FoxitTouchEventArgs : FoxitMouseEventArgs
    {
        public int TouchCount { get; set; }

        public float PageWidth { get; set; }
    }

    /// <summary>
    /// The part of the left page that is in view after a redraw (PDF points, y upwards) and that page's size.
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
