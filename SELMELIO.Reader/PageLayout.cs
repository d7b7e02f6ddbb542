using System;
using System.Collections.Generic;
using System.Drawing;

namespace SELMELIO.Reader
{
    /// <summary>
    /// Reader 控件的页面列表、单/双页分版、缩放及页面与客户区坐标的换算。
    /// 页面坐标为 PDF 点、y 向上；客户区坐标为视图像素、y 向下。
    /// 双页时一版的左页索引为偶数：(0,1)、(2,3)、…
    /// </summary>
    public class PageLayout
    {
        /// <summary>
        /// 文档未给出页面尺寸时所用的大小：A4（单位：点）
        /// </summary>
        public static readonly SizeF DefaultPageSize = new SizeF(595f, 842f);

        private readonly List<int> sourcePages = new List<int>();
        private readonly List<SizeF> sizes = new List<SizeF>();

        public int PageCount => sourcePages.Count;

        public bool IsDouble { get; private set; }

        public int CurLeftPage { get; private set; }

        public int Zoom { get; set; } = 100;

        public float ViewWidth { get; set; }

        public float ViewHeight { get; set; }

        private float Scale => Zoom / 100f;

        public void Reset(int pageCount)
        {
            sourcePages.Clear();
            sizes.Clear();
            for (int i = 0; i < pageCount; i++)
            {
                sourcePages.Add(i);
                sizes.Add(DefaultPageSize);
            }
            CurLeftPage = 0;
        }

        /// <summary>
        /// 在 <paramref name="index"/> 前插入空白页（index == PageCount 时追加到末尾）
        /// </summary>
        public bool InsertBlankPage(int index, float width, float height)
        {
            if (index < 0 || index > PageCount)
            {
                return false;
            }
            sourcePages.Insert(index, -1);
            sizes.Insert(index, width > 0 && height > 0 ? new SizeF(width, height) : DefaultPageSize);
            return true;
        }

        /// <summary>
        /// 该页在所打开文档中的索引，插入的空白页或索引越界时为 -1
        /// </summary>
        public int SourcePage(int index) => index >= 0 && index < PageCount ? sourcePages[index] : -1;

        public SizeF PageSize(int index) => index >= 0 && index < PageCount ? sizes[index] : DefaultPageSize;

        public void SetDouble(bool isDouble)
        {
            IsDouble = isDouble;
            GoTo(CurLeftPage);
        }

        public bool GoTo(int index)
        {
            if (index < 0 || index >= PageCount)
            {
                return false;
            }
            CurLeftPage = IsDouble ? index - index % 2 : index;
            return true;
        }

        public bool Next() => GoTo(CurLeftPage + (IsDouble ? 2 : 1));

        public bool Prev() => CurLeftPage > 0 && GoTo(CurLeftPage - (IsDouble ? 2 : 1));

        public bool IsShown(int index) => index >= 0 && index < PageCount && (index == CurLeftPage || (IsDouble && index == CurLeftPage + 1));

        /// <summary>
        /// 当前一版（单页或两页）恰好适应视图的缩放比例
        /// </summary>
        public int FitZoom()
        {
            var size = PageSize(CurLeftPage);
            float width = size.Width * (IsDouble ? 2 : 1);
            if (ViewWidth <= 0 || ViewHeight <= 0)
            {
                return 100;
            }
            return Math.Max(1, (int)(Math.Min(ViewWidth / width, ViewHeight / size.Height) * 100));
        }

        /// <summary>
        /// 页面左上角的客户区位置：整版在视图中水平居中、从顶部开始绘制
        /// </summary>
        public PointF PageOrigin(int index)
        {
            float leftWidth = PageSize(CurLeftPage).Width * Scale;
            float sheetWidth = IsDouble ? leftWidth + PageSize(CurLeftPage + 1).Width * Scale : leftWidth;
            float left = Math.Max(0, (ViewWidth - sheetWidth) / 2);
            if (IsDouble && index == CurLeftPage + 1)
            {
                left += leftWidth;
            }
            return new PointF(left, 0);
        }

        public PointF PageToClient(int index, PointF page)
        {
            var origin = PageOrigin(index);
            return new PointF(origin.X + page.X * Scale, origin.Y + (PageSize(index).Height - page.Y) * Scale);
        }

        public PointF ClientToPage(int index, PointF client)
        {
            var origin = PageOrigin(index);
            return new PointF((client.X - origin.X) / Scale, PageSize(index).Height - (client.Y - origin.Y) / Scale);
        }

        /// <summary>
        /// 查找客户区点下显示的页面及该点在页面坐标中的位置
        /// </summary>
        public bool HitPage(PointF client, out int index, out PointF page)
        {
            for (index = CurLeftPage; index <= CurLeftPage + (IsDouble ? 1 : 0); index++)
            {
                if (!IsShown(index))
                {
                    continue;
                }
                page = ClientToPage(index, client);
                var size = PageSize(index);
                if (page.X >= 0 && page.X <= size.Width && page.Y >= 0 && page.Y <= size.Height)
                {
                    return true;
                }
            }
            index = -1;
            page = PointF.Empty;
            return false;
        }
    }
}
