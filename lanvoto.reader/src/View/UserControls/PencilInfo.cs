/*
 * Holds WPF styles and bitmap images as plain settable properties with no logic of its own; each
 * property stays null until a caller assigns it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace lanvoto.reader.View.UserControls
{
    public class PencilInfo
    {
        public System.Windows.Style PencilMenuEllipse3Style { get; set; }

        public System.Windows.Style PencilMenuEllipse6Style { get; set; }

        public System.Windows.Style PencilMenuEllipse10Style { get; set; }

        public System.Windows.Style PencilMenuArc1Style { get; set; }

        public System.Windows.Style PencilMenuArc2Style { get; set; }

        public System.Windows.Style PencilMenuArc3Style { get; set; }

        public System.Windows.Style PencilMenuArc4Style { get; set; }
        /// <summary>
        /// The class only stores these BitmapImage references and does not load them, so the caller
        /// that assigns them decides their source.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage CurveImageSource { get; set; }

        public System.Windows.Media.Imaging.BitmapImage LineImageSource { get; set; }

        /// <summary>
        /// These four highlight arc styles match the pencil arc styles in count but are separate
        /// properties, so setting one set leaves the other unchanged.
        /// </summary>
        public System.Windows.Style HighlightMenuArc1Style { get; set; }

        public System.Windows.Style HighlightMenuArc2Style { get; set; }

        public System.Windows.Style HighlightMenuArc3Style { get; set; }

        public System.Windows.Style HighlightMenuArc4Style { get; set; }
    }
}
