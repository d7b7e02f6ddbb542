/*
 * Draws an ink stroke as a calligraphy brush by stamping a tinted brush-tip image along its stylus
 * points. The constructor builds that image once in the stroke's colour, and DrawCore repeats it
 * in one-unit steps between points, drawing it wider where the points are close together.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Ink;

namespace TeacherBoard.UI.ChineaseStroke
{
    public class ChinesebrushStroke : Stroke
    {
        private ImageSource imageSource;
        private readonly double width = 16;
        public ChinesebrushStroke(System.Windows.Input.StylusPointCollection stylusPointCollection, Color color) : base(stylusPointCollection)
        {
            if (DesignerProperties.GetIsInDesignMode(Application.Current.MainWindow))
                return;

            // The alpha of pen.png masks a solid square of the colour, giving a 90×90 tip shaped
            // like the image; freezing the result makes it read-only and usable from any thread.
            DrawingVisual dv = new DrawingVisual();
            int imgwidth = 90;
            using (DrawingContext dc = dv.RenderOpen())
            {
                dc.PushOpacityMask(new ImageBrush(new BitmapImage(new Uri(System.AppDomain.CurrentDomain.BaseDirectory + @"\UI\ChineaseStroke\pen.png", UriKind.Absolute))));
                dc.DrawRectangle(new SolidColorBrush(color), null, new Rect(0, 0, imgwidth, imgwidth));
                dc.Close();
            }
            RenderTargetBitmap bmp = new RenderTargetBitmap(imgwidth, imgwidth, 96, 96, PixelFormats.Pbgra32);
            bmp.Render(dv);
            this.imageSource = BitmapFrame.Create(bmp);
            this.imageSource.Freeze();
        }

        protected override void DrawCore(DrawingContext drawingContext, DrawingAttributes drawingAttributes)
        {
            if(this.StylusPoints?.Count<1)
            {
                return;
            }

            // Starting at negative infinity makes the first segment infinitely long, so the tip is
            // stamped once at the first point at width 16 and the inner loop breaks. Later
            // segments get one stamp per unit of distance, with width 36 minus the distance while
            // that exceeds 16: a gap of 4 gives 32, and a gap of 20 or more gives 16. Repeated
            // points have zero length and add no stamps.
            Point currentPoint = new Point(double.NegativeInfinity, double.NegativeInfinity);

            double Wdith = this.width + 20;
            for (var i = 0; i < this.StylusPoints.Count; i++)
            {
                var end = (Point)this.StylusPoints[i];
                var v = (currentPoint - end);
                //计算简单因子
                var dtX = (end.X - currentPoint.X) / (v.Length);
                var dtY = (end.Y - currentPoint.Y) / (v.Length);

                double nowWidth = this.width;
                if (Wdith - v.Length > this.width)
                {
                    nowWidth = Wdith - v.Length;
                }
                for (var j = 0; j < v.Length; j++)
                {
                    var x = end.X;
                    var y = end.Y;
                    if (!double.IsInfinity(currentPoint.X) && !double.IsInfinity(currentPoint.Y))
                    {
                        x = currentPoint.X + dtX;
                        y = currentPoint.Y + dtY;
                    }
                    drawingContext.DrawImage(this.imageSource, new Rect(x - nowWidth / 2, y - nowWidth / 2, nowWidth, nowWidth));
                    currentPoint = new Point(x, y);
                    if (double.IsInfinity(v.Length))
                        break;
                }
            }
        }
    }
}
