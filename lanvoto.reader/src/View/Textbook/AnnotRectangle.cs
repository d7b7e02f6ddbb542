/*
 * Holds an annotation's rectangle as plain settable values: its four edges, width, height and the
 * page number it belongs to.
 */
namespace lanvoto.reader.View.Textbook
{
    /// <summary>
    /// 游标矩形点
    /// </summary>
    class AnnotRectangle
    {
        public float Left { get; set; }

        public float Right { get; set; }

        public float Top { get; set; }

        public float Bottom { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }

        public int PageNum { get; set; }
    }
}
