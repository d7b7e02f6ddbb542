/*
 * Carries an annotation's on-screen extent as a start and end WPF point plus a width and height.
 */
using System.Windows;

namespace lanvoto.reader.View.Textbook
{
    /// <summary>
    /// 游标矩形点
    /// </summary>
    class AnnotScreenData
    {
        public Point Start { get; set; }
        public Point End { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }


    }
}
