/*
 * Renders a WPF element, as it currently looks, into an offscreen bitmap and returns it as JPEG or
 * PNG bytes. Both extension methods take the same steps. They read the laid-out RenderSize, swap
 * width and height when the element's TransformGroup holds a quarter-turn rotation, and multiply
 * by the scale to get pixel dimensions. They then paint the element through a VisualBrush onto a
 * DrawingVisual, render that into a RenderTargetBitmap and encode it in memory. An element that
 * has not been laid out has a zero RenderSize and yields null.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WELDEDEX.TeacherSpace.Common.HelperCommon
{
    public static class UIElementHelper
    {
        /// <summary>
        /// 把UIElement转化为jpg图片的源数据.
        /// </summary>
        public static byte[] GetJpgImage(this UIElement source, double scale, int quality)
        {
            byte[] result = null;
            try
            {
                double actualHeight = source.RenderSize.Height;
                double actualWidth = source.RenderSize.Width;
                TransformGroup tg = source.RenderTransform as TransformGroup;
                if (tg != null)
                {
                    RotateTransform rt = null;
                    for (int i = 0; i < tg.Children.Count; i++)
                    {
                        rt = tg.Children[i] as RotateTransform;
                        if (rt != null)
                        {
                            break;
                        }
                    }
                    // Only the first RotateTransform in a TransformGroup counts. Angle 90 gives 1
                    // and 270 gives 3 % 2 = 1, so a 200x100 element becomes 100 wide and 200 high.
                    // Angle 180 gives 0 and 45 gives 0.5, so the sizes stay as they are.
                    if (rt != null && (rt.Angle / 90) % 2 == 1)
                    {
                        double t = actualHeight;
                        actualHeight = actualWidth;
                        actualWidth = t;
                    }
                }
                // The scale sets pixels per unit: 800x600 at scale 0.5 gives a 400x300 bitmap. The
                // int casts below drop fractions, so 301.7 becomes 301.
                double renderHeight = actualHeight * scale;
                double renderWidth = actualWidth * scale;
                // A zero size or a non-positive scale returns null instead of throwing.
                if (renderHeight <= 0 || renderWidth <= 0 || actualHeight <= 0 || actualWidth <= 0)
                {
                    return null;
                }
                RenderTargetBitmap renderBitmap = new RenderTargetBitmap((int)renderWidth, (int)renderHeight, 96d, 96d, PixelFormats.Pbgra32);
                // Painting through a VisualBrush draws the element at the bitmap origin, without
                // the offset it has in its parent.
                VisualBrush visualBrush = new VisualBrush(source);
                DrawingVisual drawingVisual = new DrawingVisual();
                DrawingContext drawingContext = drawingVisual.RenderOpen();
                // Disposing the context closes it and commits the drawing, so Render must come
                // after this block or the visual is empty.
                using (drawingContext)
                {
                    // The scale is pushed first, so the rectangle, given in unscaled units, fills
                    // the scaled bitmap.
                    drawingContext.PushTransform(new ScaleTransform(scale, scale));
                    drawingContext.DrawRectangle(visualBrush, null, new Rect(new Point(0, 0), new Point(actualWidth, actualHeight)));
                }
                renderBitmap.Render(drawingVisual);
                JpegBitmapEncoder jpegBitmap = new JpegBitmapEncoder();
                // QualityLevel accepts 1 to 100, and other values throw
                // ArgumentOutOfRangeException here.
                jpegBitmap.QualityLevel = quality;
                jpegBitmap.Frames.Add(BitmapFrame.Create(renderBitmap));
                using (MemoryStream ms = new MemoryStream())
                {
                    jpegBitmap.Save(ms);
                    result = ms.ToArray();
                }
            }
            catch (Exception)
            {
                // Exceptions reach the caller unchanged, and null comes back only for the
                // empty-size case above.
                throw;
            }
            return result;
        }


        /// <summary>
        /// Uses the same sizing and rendering as GetJpgImage but encodes lossless PNG, which keeps
        /// the alpha of the Pbgra32 bitmap that JPEG drops.
        /// </summary>
        public static byte[] GetPngImage(this UIElement source, double scale, int quality)
        {
            byte[] result = null;
            try
            {
                double actualHeight = source.RenderSize.Height;
                double actualWidth = source.RenderSize.Width;
                TransformGroup tg = source.RenderTransform as TransformGroup;
                if (tg != null)
                {
                    RotateTransform rt = null;
                    for (int i = 0; i < tg.Children.Count; i++)
                    {
                        rt = tg.Children[i] as RotateTransform;
                        if (rt != null)
                        {
                            break;
                        }
                    }
                    if (rt != null && (rt.Angle / 90) % 2 == 1)
                    {
                        double t = actualHeight;
                        actualHeight = actualWidth;
                        actualWidth = t;
                    }
                }
                double renderHeight = actualHeight * scale;
                double renderWidth = actualWidth * scale;
                if (renderHeight <= 0 || renderWidth <= 0 || actualHeight <= 0 || actualWidth <= 0)
                {
                    return null;
                }
                RenderTargetBitmap renderBitmap = new RenderTargetBitmap((int)renderWidth, (int)renderHeight, 96d, 96d, PixelFormats.Pbgra32);
                VisualBrush visualBrush = new VisualBrush(source);
                DrawingVisual drawingVisual = new DrawingVisual();
                DrawingContext drawingContext = drawingVisual.RenderOpen();
                using (drawingContext)
                {
                    drawingContext.PushTransform(new ScaleTransform(scale, scale));
                    drawingContext.DrawRectangle(visualBrush, null, new Rect(new Point(0, 0), new Point(actualWidth, actualHeight)));
                }
                renderBitmap.Render(drawingVisual);



                PngBitmapEncoder jpegBitmap = new PngBitmapEncoder();
                jpegBitmap.Frames.Add(BitmapFrame.Create(renderBitmap));
                using (MemoryStream ms = new MemoryStream())
                {
                    jpegBitmap.Save(ms);
                    result = ms.ToArray();
                }
            }
            catch (Exception)
            {
                throw;
            }

            return result;


        }



    }


}
