using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZenlaNix
{
    /// <summary>
    /// Dims its whole area except the selection region that its IndicatorObject reports, so the
    /// selected part of the screen stays lit.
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
