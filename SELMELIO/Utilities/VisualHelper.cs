using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace SELMELIO.Utilities
{
    public static class VisualHelper
    {
        /// <summary>释放残留的鼠标捕获（如对话框关闭后），使点击重新到达该元素</summary>
        public static void CorrectMouseCapture(IInputElement element)
        {
            if (Mouse.Captured != null && Mouse.LeftButton == MouseButtonState.Released)
            {
                Mouse.Capture(null);
            }
            if (element is UIElement ui && ui.IsMouseCaptured)
            {
                ui.ReleaseMouseCapture();
            }
        }

        /// <summary>设备像素到WPF单位（元素尚无窗口时为单位矩阵）</summary>
        public static Matrix GetTransformFromDevice(Visual visual)
        {
            var source = visual == null ? null : PresentationSource.FromVisual(visual);
            return source?.CompositionTarget?.TransformFromDevice ?? Matrix.Identity;
        }

        /// <summary>WPF单位到设备像素（元素尚无窗口时为单位矩阵）</summary>
        public static Matrix GetTransformToDevice(Visual visual)
        {
            var source = visual == null ? null : PresentationSource.FromVisual(visual);
            return source?.CompositionTarget?.TransformToDevice ?? Matrix.Identity;
        }

        /// <summary>元素本身或其最近的T类型可视祖先</summary>
        public static T VisualUpwardSearch<T>(DependencyObject source) where T : DependencyObject
        {
            while (source != null && !(source is T))
            {
                source = source is Visual || source is System.Windows.Media.Media3D.Visual3D
                    ? VisualTreeHelper.GetParent(source)
                    : LogicalTreeHelper.GetParent(source);
            }
            return source as T;
        }

        /// <summary>第一个T类型的后代（传了name时须同名），深度优先</summary>
        public static T FindFirstVisualChild<T>(DependencyObject parent, string name = null) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T match && (name == null || (child as FrameworkElement)?.Name == name))
                {
                    return match;
                }
                var found = FindFirstVisualChild<T>(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>全部T类型的后代，深度优先</summary>
        public static List<T> GetChildObjects<T>(DependencyObject parent) where T : DependencyObject
        {
            var list = new List<T>();
            if (parent == null)
            {
                return list;
            }
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T match)
                {
                    list.Add(match);
                }
                list.AddRange(GetChildObjects<T>(child));
            }
            return list;
        }
    }
}
