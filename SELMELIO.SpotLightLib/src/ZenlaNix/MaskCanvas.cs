using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZenlaNix
{
    /// <summary>
    /// 把整个区域调暗，只留出其 IndicatorObject 报告的选区，使所选屏幕部分保持明亮
    /// </summary>
    public class MaskCanvas : Canvas
    {
        private Rect selectionRegion = Rect.Empty;

        public void UpdateSelectionRegion(Rect region)
        {
            selectionRegion = region;
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            Geometry mask = new RectangleGeometry(new Rect(RenderSize));
            if (!selectionRegion.IsEmpty)
            {
                mask = Geometry.Combine(mask, new RectangleGeometry(selectionRegion), GeometryCombineMode.Exclude, null);
            }
            dc.DrawGeometry(Config.MaskWindowBackgroundLightOn, null, mask);
        }
    }
}
