/*
 * A uniform grid whose column count follows its parent's width. After load, it watches the parent
 * for size changes. On each change it shows as many columns of WidthOfEach as fit, up to
 * MaxColumnCount.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace lanvoto.journal.UserControls
{
    public class AnimatedColumnUniformGrid : UniformGrid
    {
        
        private int _columnCount;
        
        private double _widthOfEach;

        public AnimatedColumnUniformGrid()
        {
            Loaded += AnimatedColumnUniformGrid_Loaded;
        }
        
        public int MaxColumnCount
        {

            get
            {
                return _columnCount;
            }

            set
            {
                _columnCount = value;
            }

        }

        
        public double WidthOfEach
        {

            get
            {
                return _widthOfEach;
            }

            set
            {
                _widthOfEach = value;
            }
        }

        
        /// <summary>
        /// If the parent is not a FrameworkElement, nothing is watched. Otherwise, every parent
        /// resize recomputes Columns, so the layout changes only after the parent's size changes.
        /// </summary>
        private void AnimatedColumnUniformGrid_Loaded(object sender, RoutedEventArgs e)
        {
            var parent = this.Parent as FrameworkElement;
            if (parent == null)
            {
                return;
            }

            parent.SizeChanged += (s, sec) =>
                {
                    if (parent.ActualWidth < (WidthOfEach * MaxColumnCount))
                    {
                        // The cast truncates toward zero. With width 650, WidthOfEach 200 and
                        // MaxColumnCount 4, 650 < 800, so the grid gets 3 columns.
                        Columns = (int)(parent.ActualWidth / WidthOfEach);
                    }
                    else
                    {
                        if (Columns != MaxColumnCount)
                        {
                            Columns = MaxColumnCount;
                        }
                    }
                };
        }
    }

    
}
