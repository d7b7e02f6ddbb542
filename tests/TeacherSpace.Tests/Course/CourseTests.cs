using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using TeacherSpace.Tests.Application;
using WELDEDEX.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.Common.HelperCommon;
using WELDEDEX.TeacherSpace.Core.Model;
using WELDEDEX.TeacherSpace.Course.ViewModels;
using Xunit;

namespace TeacherSpace.Tests.Course
{
    /// <summary>
    /// What the class windows (WELDEDEX.TeacherSpace.Course) do without a window: the start/end calls and click messages their view models send,
    /// and the icons of the resource lists. The view models themselves build windows and browser views in their constructors.
    /// </summary>
    [Collection("AppVersion")]
    public class CourseTests
    {
        private static string Answer(TestServer.Request r)
        {
            return r.Path.EndsWith("/course/startCourse") || r.Path.EndsWith("/course/endCourse") ? TestServer.Ok(true) : null;
        }

        [Fact]
        public void OfflineClass_StartsAndEndsWithoutAClass()
        {
            using (var server = new TestServer(Answer))
            {
                AppVersion.SetLoginUrl(server.Url);
                var service = AppServices.Resolve<EVDEVAN.TeacherSpace.Application.ICourseService>();

                Assert.True(service.StartCourse("c1").Result);
                Assert.True(service.EndCourse("c1", "").Result);

                var start = server.Requests.Single(r => r.Path == "/api/course/api/v1/course/startCourse");
                Assert.Equal("GET", start.Method);
                Assert.Contains("courseId=c1", start.Query);
                var end = server.Requests.Single(r => r.Path == "/api/course/api/v1/course/endCourse");
                Assert.Contains("courseId=c1", end.Query);
                Assert.DoesNotContain("schoolClassId", end.Query);
            }
        }

        [Fact]
        public void OnlineClass_EndsForItsClass()
        {
            using (var server = new TestServer(Answer))
            {
                AppVersion.SetLoginUrl(server.Url);

                AppServices.Resolve<EVDEVAN.TeacherSpace.Application.ICourseService>().EndCourse("c2", "k9");

                Assert.Contains("schoolClassId=k9", server.Requests.Single().Query);
            }
        }

        [Fact]
        public void StartClass_RefusedByTheServer_GivesAnErrorCode()
        {
            using (var server = new TestServer(r => "{\"code\":500,\"message\":\"no\",\"result\":false}"))
            {
                AppVersion.SetLoginUrl(server.Url);

                var result = AppServices.Resolve<EVDEVAN.TeacherSpace.Application.ICourseService>().StartCourse("c3");

                Assert.NotEqual(0, result.Code);
                Assert.False(result.Result);
            }
        }

        [Fact]
        public async Task ClickMessage_CarriesTheClassTypeAndCourse()
        {
            using (var server = new TestServer(r => r.Path.EndsWith("/message/sendMsg") ? TestServer.Ok("ok") : null))
            {
                AppVersion.SetLoginUrl(server.Url);
                var msg = new BigMessage { md_tp = "teacher_click_teaching_fullscreen" };
                msg.AddInfo("coursetype", "offlineclass");
                msg.AddInfo("courseId", "c1");
                msg.AddInfo("coursetype", "onlineclass");

                await AppServices.Resolve<IBigDataService>().SendMessageAsync(msg);

                var body = JObject.Parse(server.Requests.Single().Body);
                var sent = JObject.Parse((string)body["msgBody"]);
                Assert.Equal("teacher_click_teaching_fullscreen", (string)sent["md_tp"]);
                Assert.Equal("offlineclass", (string)sent["e_info"]["coursetype"]);
                Assert.Equal("c1", (string)sent["e_info"]["courseId"]);
            }
        }

        [Theory]
        [InlineData("5", "视频", null, null, "microLesson.png")]
        [InlineData("2", "视频", null, null, "video.png")]
        [InlineData("3", "音频", null, null, "audio.png")]
        [InlineData("11", null, "mp3", null, "audio.png")]
        [InlineData("4", "文本", null, "plan.docx", "word.png")]
        [InlineData("4", "文本", null, "anim.gif", "image.png")]
        [InlineData("4", "文本", null, "plan.xyz", "lessonBook.png")]
        [InlineData("4", "文本", null, "plan", "lessonBook.png")]
        [InlineData("2", "动画", null, null, "teachPlan.png")]
        [InlineData("2", "其他", null, null, "teachPlan.png")]
        [InlineData("99", "视频", null, null, "default.png")]
        public void ResourceIcon_FollowsTypeThenFormatThenFileName(string type, string format, string cover, string fileName, string icon)
        {
            var clip = new ResourceItem { resourceType = type, resourceFormatName = format, coverFileId = cover, fileName = fileName };

            Assert.Equal(icon, CourseResourceHelper.GetFileImage(clip));
        }

        [Fact]
        public void ResourceIcon_OfNoResourceIsEmpty()
        {
            Assert.Equal("", CourseResourceHelper.GetFileImage(null));
        }
    }
}
