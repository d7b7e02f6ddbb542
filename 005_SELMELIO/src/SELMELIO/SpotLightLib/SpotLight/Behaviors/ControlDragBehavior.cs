using SELMELIO.SpotLightLib.SpotLight.UserControls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace SELMELIO.SpotLightLib.SpotLight.Behaviors
{
    /// <summary>
    /// Drags a resize handle: a left press captures the mouse, each move with the button held is
    /// passed to PointControl.WhenPointControlMovedHandler with the handle as sender (the canvas
    /// moves the region's corner and the handles), and the release frees the mouse. The release is
    /// left unhandled, so it bubbles on to the canvas, which then takes the new capture.
    /// </summary>
    public class ControlDragBehavior : Behavior<UIElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseLeftButtonDown += AssociatedObject_MouseLeftButtonDown;
            AssociatedObject.MouseMove += AssociatedObject_MouseMove;
            AssociatedObject.MouseLeftButtonUp += AssociatedObject_MouseLeftButtonUp;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.MouseLeftButtonDown -= AssociatedObject_MouseLeftButtonDown;
            AssociatedObject.MouseMove -= AssociatedObject_MouseMove;
            AssociatedObject.MouseLeftButtonUp -= AssociatedObject_MouseLeftButtonUp;
        }

        private void AssociatedObject_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            AssociatedObject.CaptureMouse();
        }

        private void AssociatedObject_MouseMove(object sender, MouseEventArgs e)
        {
            if (AssociatedObject.IsMouseCaptured && e.LeftButton == MouseButtonState.Pressed)
            {
                PointControl.WhenPointControlMovedHandler?.Invoke(AssociatedObject, e);
            }
        }

        private void AssociatedObject_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            AssociatedObject.ReleaseMouseCapture();
        }
    }
}
