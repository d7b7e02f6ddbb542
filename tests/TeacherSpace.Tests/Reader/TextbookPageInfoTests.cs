using lanvoto.reader.Helpers;
using Xunit;

namespace TeacherSpace.Tests.Reader
{
    // Page maps of an opened textbook: PDF page index <-> textbook page number
    // (front matter 1xxx, body pages their printed number, back matter 3xxx).
    public class TextbookPageInfoTests
    {
        [Fact]
        public void EncryptedBookNumbersFrontBodyAndBackPages()
        {
            // 8 pages: 2 front pages, body pages 3..6 printed as 1..4, 2 back pages.
            var info = TextbookPageInfo.GetTextBookPageInfo(3, 6, 1, 8);

            Assert.Equal(new[] { 1001, 1002, 1, 2, 3, 4, 3001, 3002 }, info.Item1);
            Assert.Equal(1, info.Item2[3]);
            Assert.Equal(3001, info.Item2[7]);
            Assert.Equal(3, info.Item3[1]);
            Assert.Equal(8, info.Item3[3002]);
            Assert.Equal(new[] { 1, 2, 3, 4 }, info.Item4);
        }

        [Fact]
        public void BookWithBlankPagesLeavesTheFirstAndLastIndexUnmapped()
        {
            // 6 PDF pages: blank, front page, body 2..3, back page, blank.
            var info = TextbookPageInfo.GetTextBookPageInfoHaveBlankPage(2, 3, 1, 6);

            Assert.False(info.Item2.ContainsKey(0));
            Assert.False(info.Item2.ContainsKey(5));
            Assert.Equal(1001, info.Item2[1]);
            Assert.Equal(1, info.Item2[2]);
            Assert.Equal(3001, info.Item2[4]);
            Assert.Equal(3, info.Item3[2]);
        }

        [Fact]
        public void WrongArgumentsGiveEmptyMaps()
        {
            Assert.Empty(TextbookPageInfo.GetTextBookPageInfo(1, 3, 0, 3).Item2);
            Assert.Empty(TextbookPageInfo.GetTextBookPageInfoHaveBlankPage(1, 3, 1, 0).Item3);
        }
    }
}
