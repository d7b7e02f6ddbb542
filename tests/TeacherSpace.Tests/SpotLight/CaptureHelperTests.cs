using SELMELIO.CaptureLib.Common;
using System.Windows;
using Xunit;

namespace TeacherSpace.Tests.SpotLight
{
    public class CaptureHelperTests
    {
        [Fact]
        public void SelectionDrawnUpwardsGivesThePixelAreaToCutFromTheSnapshot()
        {
            // The spotlight selection from its press corner (300,200) to its release corner (100,50).
            var region = new Rect(new Point(300, 200), new Point(100, 50));

            var area = region.ToRectangle();

            Assert.Equal(new System.Drawing.Rectangle(100, 50, 200, 150), area);
        }
    }
}
