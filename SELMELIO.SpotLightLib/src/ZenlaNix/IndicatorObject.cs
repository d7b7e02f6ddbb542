/*
 * Draws the bordered selection area as a content control on a MaskCanvas. It is positioned through
 * the Canvas attached Left and Top properties. After every resize or move, it passes its full new
 * rectangle to the owning canvas through UpdateSelectionRegion, so the canvas can keep the lit
 * region in step.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace ZenlaNix
{
    public class IndicatorObject : ContentControl
    {
        #region Private field

        private MaskCanvas canvasOwner;

        #endregion

        #region Constructors

        public IndicatorObject(MaskCanvas canvasOwner)
        {
            this.canvasOwner = canvasOwner;
        }

        static IndicatorObject()
        {
            // This OverrideMetadata call tells the system that this element wants to provide a style that is different than its base class.
            Type type = typeof(IndicatorObject);
            // A null focus style removes the dashed keyboard-focus rectangle, and the default
            // style key lets the control pick up its own theme style.
            FocusVisualStyleProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(null));
            DefaultStyleKeyProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(type));
            // Sets a 5-unit floor on the control's layout width and height.
            MinWidthProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(5.0));
            MinHeightProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(5.0));
        }
        #endregion

        #region helper method
        
        public void Resize(Rect region)
        {
            Canvas.SetLeft(this, region.X);
            Canvas.SetTop(this, region.Y);

            this.Width = region.Width;
            this.Height = region.Height;

            // The canvas receives the requested region as given, not the size the control ends up
            // with after layout.
            this.canvasOwner.UpdateSelectionRegion(region);
           
        }

        /// <summary>
        /// The offset is relative, so left 100 with offset (5,-3) becomes left 105, and top moves
        /// up 3. The reported rectangle keeps the current Width and Height.
        /// </summary>
        public void Move(Point offset)
        {
            double left = Canvas.GetLeft(this) + offset.X;
            double top = Canvas.GetTop(this) + offset.Y;
            Canvas.SetLeft(this, left);
            Canvas.SetTop(this, top);
            this.canvasOwner.UpdateSelectionRegion(new Rect(left, top, this.Width, this.Height));
        }
        #endregion
    }
}
