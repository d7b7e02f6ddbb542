// Stand-in for Microsoft.Expression.Drawing (not served here): only the members this suite calls.
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Expression.Media;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/drawing", "Microsoft.Expression.Shapes")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/drawing", "Microsoft.Expression.Media")]

namespace Microsoft.Expression.Media
{
    public enum UnitType
    {
        Pixel
    }
}

namespace Microsoft.Expression.Shapes
{
    /// <summary>
    /// A ring sector centred in the element: angles in degrees, 0 at the top, growing clockwise;
    /// the outer radius is half the smaller side and the ring is ArcThickness pixels wide.
    /// Example: StartAngle -30, EndAngle 30 on a 200 x 200 arc with thickness 50 is the top
    /// sixth of a ring between radius 50 and 100.
    /// </summary>
    public class Arc : Shape
    {
        public static readonly DependencyProperty StartAngleProperty = Register("StartAngle", 0.0);
        public static readonly DependencyProperty EndAngleProperty = Register("EndAngle", 0.0);
        public static readonly DependencyProperty ArcThicknessProperty = Register("ArcThickness", 0.0);
        public static readonly DependencyProperty ArcThicknessUnitProperty = Register("ArcThicknessUnit", UnitType.Pixel);

        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }

        public double ArcThickness
        {
            get { return (double)GetValue(ArcThicknessProperty); }
            set { SetValue(ArcThicknessProperty, value); }
        }

        public UnitType ArcThicknessUnit
        {
            get { return (UnitType)GetValue(ArcThicknessUnitProperty); }
            set { SetValue(ArcThicknessUnitProperty, value); }
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                double width = double.IsNaN(Width) ? ActualWidth : Width;
                double height = double.IsNaN(Height) ? ActualHeight : Height;
                var center = new Point(width / 2, height / 2);
                double outer = Math.Min(width, height) / 2;
                double inner = Math.Max(0, outer - ArcThickness);
                bool large = Math.Abs(EndAngle - StartAngle) > 180;

                var figure = new PathFigure { StartPoint = PointAt(center, outer, StartAngle), IsClosed = true };
                figure.Segments.Add(new ArcSegment(PointAt(center, outer, EndAngle), new Size(outer, outer), 0, large, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(PointAt(center, inner, EndAngle), true));
                figure.Segments.Add(new ArcSegment(PointAt(center, inner, StartAngle), new Size(inner, inner), 0, large, SweepDirection.Counterclockwise, true));
                var geometry = new PathGeometry();
                geometry.Figures.Add(figure);
                return geometry;
            }
        }

        private static Point PointAt(Point center, double radius, double angle)
        {
            double rad = angle * Math.PI / 180;
            return new Point(center.X + radius * Math.Sin(rad), center.Y - radius * Math.Cos(rad));
        }

        private static DependencyProperty Register(string name, object defaultValue)
        {
            return DependencyProperty.Register(name, defaultValue.GetType(), typeof(Arc),
                new FrameworkPropertyMetadata(defaultValue, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender));
        }
    }
}
