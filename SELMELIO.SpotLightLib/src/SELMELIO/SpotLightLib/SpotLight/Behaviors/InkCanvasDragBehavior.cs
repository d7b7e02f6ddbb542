/*
 * Lets the user drag an element that sits directly inside an InkCanvas with the left mouse button,
 * keeping it wholly inside the canvas. A left press caches the element and its parent canvas,
 * stores the canvas size as the lower-right limit, records where inside the element it was
 * grabbed, and captures the mouse. While dragging, each move rewrites the element's InkCanvas.Left
 * and InkCanvas.Top. The left release clears the drag state. The three handlers share these
 * fields, so a move only acts after a press has filled them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
namespace SELMELIO.SpotLightLib.SpotLight.Behaviors
{
    /// <summary>
    /// 在 InkCanvas 中拖动元素
    /// </summary>
    public class InkCanvasDragBehavior : Behavior<UIElement>
    {
        /// <summary>
        /// 画布容器
        /// </summary> 
        private InkCanvas canvas = null;
        /// <summary>
        /// True from a left press until the left release; moves are ignored while it is false.
        /// </summary>
        private bool isDragging = false;
        /// <summary>
        /// Pointer position relative to the element's own top-left at the press, so the element
        /// keeps the same grab point while it follows the pointer.
        /// </summary>
        private Point mouseOffset;
        private FrameworkElement frameworkElement = null;

        /// <summary>
        /// 画布的右下角点坐标
        /// </summary>
        private Point LeftTopPoint = new Point(0, 0);

        /// <summary>
        /// 鼠标按下时的点
        /// </summary>
        private Point mousDownPoint = new Point(-1, -1);
        /// <summary>
        /// 附加事件
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            // All three handlers hang on the element itself; the capture taken on press keeps move
            // and release events arriving here even when the pointer runs ahead of the element.
            this.AssociatedObject.MouseLeftButtonDown += AssociatedObject_MouseLeftButtonDown;
            this.AssociatedObject.MouseMove += AssociatedObject_MouseMove;
            this.AssociatedObject.MouseLeftButtonUp += AssociatedObject_MouseRightButtonUp;
        }


        /// <summary>
        /// 分离事件
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.MouseLeftButtonDown -= AssociatedObject_MouseLeftButtonDown;
            this.AssociatedObject.MouseMove -= AssociatedObject_MouseMove;
            this.AssociatedObject.MouseLeftButtonUp -= AssociatedObject_MouseRightButtonUp;
        }

        /// <summary>
        /// Ends a drag by dropping the cached element and releasing capture; the cached canvas and
        /// size limit are kept for the next press.
        /// </summary>
        private void AssociatedObject_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
                if (this.isDragging)
                {
                    this.frameworkElement = null;
                    this.AssociatedObject.ReleaseMouseCapture();
                    this.isDragging = false;
                }
        }
        /// <summary>
        /// 鼠标移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AssociatedObject_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.isDragging)
            {
                if (e.LeftButton != MouseButtonState.Pressed)
                {
                    this.frameworkElement = null;
                    this.AssociatedObject.ReleaseMouseCapture();
                    this.isDragging = false;
                    return;
                }
                // Reached when the press found no InkCanvas parent: the drag flag is set but the
                // element never moves.
                if (this.canvas == null)
                {
                    return;
                }
                //拖动的框相对于canvas的坐标
                Point pointToCanvas = e.GetPosition(this.canvas);

                if (this.AssociatedObject is FrameworkElement)
                {
                    //转为框架元素
                    if (this.frameworkElement == null || this.frameworkElement.Parent == null)
                    {
                        return;
                    }
                    // A move is dropped, not clamped, if any edge would touch or pass the canvas.
                    // Right edge is the pointer X plus the width right of the grab point, and
                    // bottom works the same way; both are compared with the canvas size held in
                    // LeftTopPoint. Left and top are the pointer minus the offset and must stay
                    // above zero. Example: canvas 800x600, element 100x50 grabbed at (10,5),
                    // pointer at (400,300) gives right 490, bottom 345, left 390 and top 295, so
                    // the move is accepted.
                    if (pointToCanvas.X + (this.frameworkElement.ActualWidth - this.mouseOffset.X) >= this.LeftTopPoint.X  //右边界超边界了
                        || pointToCanvas.Y + (this.frameworkElement.ActualHeight - this.mouseOffset.Y) >= this.LeftTopPoint.Y   //底边
                        || (pointToCanvas.X - this.mouseOffset.X) <= 0    //左边界
                        || (pointToCanvas.Y - this.mouseOffset.Y) <= 0    //上边界
                        )
                    {
                        //是canvas的外边界，forget it
                        return;
                    }

                    // Pointer minus grab offset is the element's new top-left in canvas
                    // coordinates; the InkCanvas places its children by these attached properties.
                    this.AssociatedObject.SetValue(InkCanvas.TopProperty, pointToCanvas.Y - this.mouseOffset.Y); //设置元素绘制的范围

                    this.AssociatedObject.SetValue(InkCanvas.LeftProperty, pointToCanvas.X - this.mouseOffset.X);
                }

            }
        }

        private void AssociatedObject_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //按住对象
            if (this.AssociatedObject is FrameworkElement)
            {
                //转为框架元素
                this.frameworkElement = (this.AssociatedObject as FrameworkElement);
                if (this.frameworkElement == null || this.frameworkElement.Parent == null)
                {
                    return;
                }
                if (this.canvas == null)
                {
                    // Looked up only once and then kept, so later presses reuse this canvas even
                    // if the element gets a new parent.
                    this.canvas = (this.frameworkElement.Parent as InkCanvas);
                }
                // The size limit is read again on every press, so the new limit applies to drags
                // after a canvas resize but not to a drag already under way.
                if (this.canvas != null)
                {
                    //画板上捕获第一次鼠标按下的点
                    this.LeftTopPoint = new Point(this.canvas.ActualWidth, this.canvas.ActualHeight);
                    this.mousDownPoint = e.GetPosition(this.canvas);
                }
                else
                {
                    //父元素不是画板
                    this.mousDownPoint = new Point(-1, -1);
                }
                this.isDragging = true;
                // For example (10,5) when grabbed 10 right of and 5 below the element's top-left.
                this.mouseOffset = e.GetPosition(this.AssociatedObject);
                this.AssociatedObject.CaptureMouse();
            }

        }
    }
}
