namespace lanvoto.reader.View.Textbook
{
    public class PdfAnnotPoint
    {
        /// <summary>
        /// 笔记坐标在pdf是左下角为原点的，右边为X轴，上边为Y轴
        /// </summary>
        public float Left { get; set; }
        /// <summary>
        /// 笔记坐标 top>=bottom, right>=left;
        /// </summary>
        public float Top { get; set; }

        /// <summary>
        ///  笔记坐标 top>=bottom, right>=left;
        /// </summary>
        public float Right { get; set; }
        /// <summary>
        ///  笔记坐标 top>=bottom, right>=left;
        /// </summary>
        public float Bottom { get; set; }
    }
}
