using WELDEDEX.TeacherSpace.Model;
using Xunit;

namespace TeacherSpace.Tests.Shell
{
    /// <summary>
    /// Tabs of the main window: pages the web opens in a new window, and closing them.
    /// </summary>
    public class PageItemTests
    {
        [Fact]
        public void NewWindow_ForAStageTest_GetsItsTitleAndHidesTheMenuBar()
        {
            var page = PageUrlFactory.CreatePageInfo("http://127.0.0.1/zjyzwebmain/#/teaching/stage-test?id=5");
            page.LoadInfo();

            Assert.Equal("试卷", page.Title);
            Assert.Equal("http://127.0.0.1/zjyzwebmain/#/teaching/stage-test?id=5&hideMenubar=true", page.Url);
        }

        [Fact]
        public void NewWindow_ForAnOtherPage_KeepsTheAddressAsTitle()
        {
            Assert.Null(PageUrlFactory.CreatePageInfo("http://127.0.0.1/zjyzwebmain/#/teaching/news-inform"));
        }

        [Fact]
        public void CloseButton_HandsTheTabToTheMainWindow()
        {
            var tab = new PageItemData { Id = "http://127.0.0.1/a", Title = "a" };
            PageItemData closed = null;
            tab.PageItemClosed += p => closed = p;

            tab.CloseCommand.Execute(null);

            Assert.Same(tab, closed);
        }

        [Fact]
        public void CloseButton_OfTheHomeTab_ClosesNothing()
        {
            var home = new PageItemData { IsHomeStyle = true };
            var closed = false;
            home.PageItemClosed += p => closed = true;

            home.CloseCommand.Execute(null);

            Assert.False(closed);
        }
    }
}
