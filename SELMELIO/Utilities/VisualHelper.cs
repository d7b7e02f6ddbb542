using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace SELMELIO.Utilities
{
    public static class VisualHelper
    {
        /// <summary>Releases a mouse capture left over (e.g. after a dialog closed) so clicks reach the element again.</summary>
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

        /// <summary>Device pixels to WPF units (identity when the visual has no window yet).</summary>
        public static Matrix GetTransformFromDevice(Visual visual)
        {
            var source = visual == null ? null : PresentationSource.FromVisual(visual);
            return source?.CompositionTarget?.TransformFromDevice ?? Matrix.Identity;
        }

        /// <summary>WPF units to device pixels (identity when the visual has no window yet).</summary>
        public static Matrix GetTransformToDevice(Visual visual)
        {
            var source = visual == null ? null : PresentationSource.FromVisual(visual);
            return source?.CompositionTarget?.TransformToDevice ?? Matrix.Identity;
        }

        /// <summary>The element itself or its nearest visual ancestor of type T.</summary>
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

        /// <summary>First descendant of type T (with the given Name when one is passed), depth first.</summary>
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

        /// <summary>All descendants of type T, depth first.</summary>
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
