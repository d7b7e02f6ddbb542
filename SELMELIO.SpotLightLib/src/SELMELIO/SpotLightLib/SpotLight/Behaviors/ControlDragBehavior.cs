using SELMELIO.SpotLightLib.SpotLight.UserControls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace SELMELIO.SpotLightLib.SpotLight.Behaviors
{
    /// <summary>
    /// 拖动调整大小的手柄：左键按下时捕获鼠标，按住移动时每次以手柄为 sender 交给
    /// PointControl.WhenPointControlMovedHandler（画布移动区域的角和各手柄），松开时释放鼠标。
    /// 松开事件不标记为已处理，继续冒泡到画布，由画布重新捕获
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
