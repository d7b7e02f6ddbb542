// Stand-in for the Foxit PDF SDK ActiveX type library (FoxitPDFSDKProLib, no package): only the members this suite calls.
// Annotations are kept in memory; nothing is drawn.
using System.Collections.Generic;
using System.Drawing;

namespace FoxitPDFSDKProLib
{
    public class PDFAnnot
    {
        private float left;
        private float top;
        private float right;
        private float bottom;
        private readonly string subType;
        private string contents;

        internal PDFAnnot(string subType)
        {
            this.subType = subType;
        }

        public string Name { get; set; }

        public bool Locked { get; set; }

        public bool Hidden { get; set; }

        public short Thickness { get; set; }

        public int Opacity { get; set; }

        public uint Color { get; set; }

        public uint FillColor { get; set; }

        public string GetSubType() => subType;

        public string GetContents() => contents;

        public void SetContents(string value) => contents = value;

        // Icon and poster images are not drawn by the stand-in.
        public void SetIcon(string imagePath)
        {
        }

        public void SetMediaPoster(string imagePath)
        {
        }

        /// <summary>
        /// Page coordinates (y grows upwards, top above bottom); returns 0 on success.
        /// </summary>
        public int GetRect(ref float left, ref float top, ref float right, ref float bottom)
        {
            left = this.left;
            top = this.top;
            right = this.right;
            bottom = this.bottom;
            return 0;
        }

        public RectangleF GetRect() => new RectangleF(left, bottom, right - left, top - bottom);

        public void SetRect(float left, float top, float right, float bottom)
        {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }

        public float GetRectLeft() => left;

        public float GetRectTop() => top;

        public float GetRectRight() => right;

        public float GetRectBottom() => bottom;

        /// <summary>
        /// Scrolling the annotation into view is left to the host; the stand-in draws nothing.
        /// </summary>
        public void EnsureVisible()
        {
        }
    }

    public class PDFPageAnnots
    {
        private readonly List<PDFAnnot> annots = new List<PDFAnnot>();

        public int GetAnnotsCount() => annots.Count;

        public PDFAnnot GetAnnot(int index) => index >= 0 && index < annots.Count ? annots[index] : null;

        public PDFAnnot GetLTAnnot(int index) => GetAnnot(index);

        public void ReleaseLTAnnot(PDFAnnot annot)
        {
        }

        public int GetAnnotIndex(PDFAnnot annot) => annots.IndexOf(annot);

        /// <summary>
        /// Appends an annotation of the given subtype ("Image", "Pencil", …) with its rectangle.
        /// </summary>
        public PDFAnnot AddAnnot(object reserved, string subType, float left, float top, float right, float bottom)
        {
            var annot = new PDFAnnot(subType);
            annot.SetRect(left, top, right, bottom);
            annots.Add(annot);
            return annot;
        }

        public void RemoveAnnot(PDFAnnot annot) => annots.Remove(annot);
    }

    public class FindResult
    {
        private readonly string text;
        private readonly int pageIndex;

        internal FindResult(string text, int pageIndex)
        {
            this.text = text;
            this.pageIndex = pageIndex;
        }

        public string GetFindString() => text;

        public int GetFindPageNum() => pageIndex;
    }
}
