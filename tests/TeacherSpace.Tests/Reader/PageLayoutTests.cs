using System.Drawing;
using SELMELIO.Reader;
using Xunit;

namespace TeacherSpace.Tests.Reader
{
    // Paging of the Reader control: a book opened with blank pages put before the cover and after the back.
    public class PageLayoutTests
    {
        private static PageLayout OpenBook(int pages)
        {
            var layout = new PageLayout();
            layout.Reset(pages);
            layout.InsertBlankPage(0, 595, 842);
            layout.InsertBlankPage(layout.PageCount, 595, 842);
            return layout;
        }

        [Fact]
        public void BlankPagesShiftTheDocumentPages()
        {
            var layout = OpenBook(4);

            Assert.Equal(6, layout.PageCount);
            Assert.Equal(-1, layout.SourcePage(0));
            Assert.Equal(0, layout.SourcePage(1));
            Assert.Equal(3, layout.SourcePage(4));
            Assert.Equal(-1, layout.SourcePage(5));
            Assert.False(layout.InsertBlankPage(8, 1, 1));
        }

        [Fact]
        public void DoubleSheetTurnsBySpreadsWithTheLeftPageEven()
        {
            var layout = OpenBook(4);
            layout.SetDouble(true);

            Assert.True(layout.GoTo(3));
            Assert.Equal(2, layout.CurLeftPage);
            Assert.True(layout.IsShown(3));
            Assert.True(layout.Next());
            Assert.Equal(4, layout.CurLeftPage);
            Assert.False(layout.Next());
            Assert.True(layout.Prev());
            Assert.True(layout.Prev());
            Assert.Equal(0, layout.CurLeftPage);
            Assert.False(layout.Prev());
        }

        [Fact]
        public void SingleSheetTurnsPageByPageAndSwitchingToDoubleKeepsTheSpread()
        {
            var layout = OpenBook(4);

            Assert.True(layout.GoTo(3));
            Assert.True(layout.Next());
            Assert.Equal(4, layout.CurLeftPage);
            Assert.False(layout.IsShown(5));
            Assert.False(layout.GoTo(6));

            layout.SetDouble(true);
            Assert.Equal(4, layout.CurLeftPage);
            Assert.True(layout.IsShown(5));
        }

        [Fact]
        public void PagePointsMapToTheViewAndBack()
        {
            var layout = OpenBook(2);
            layout.SetDouble(true);
            layout.ViewWidth = 1400;
            layout.ViewHeight = 1000;
            layout.Zoom = layout.FitZoom();

            Assert.Equal(117, layout.Zoom);
            var topLeftOfRight = layout.PageToClient(1, new PointF(0, 842));
            Assert.Equal(700f, topLeftOfRight.X, 0);
            Assert.Equal(0f, topLeftOfRight.Y, 3);

            Assert.True(layout.HitPage(new PointF(800, 500), out int index, out var page));
            Assert.Equal(1, index);
            var back = layout.PageToClient(index, page);
            Assert.Equal(800f, back.X, 3);
            Assert.Equal(500f, back.Y, 3);
            Assert.False(layout.HitPage(new PointF(2, 500), out _, out _));
        }
    }
}
