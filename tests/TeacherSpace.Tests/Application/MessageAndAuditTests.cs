using System.Linq;
using System.Threading.Tasks;
using EVDEVAN.TeacherSpace.Application;
using Newtonsoft.Json.Linq;
using WELDEDEX.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.Common.HelperCommon;
using WELDEDEX.TeacherSpace.Core.Model;
using Xunit;

namespace TeacherSpace.Tests.Application
{
    [Collection("AppVersion")]
    public class MessageAndAuditTests
    {
        [Fact]
        public async Task UnreadCount_IsAskedWithTheLoginToken()
        {
            using (var server = new TestServer(r => r.Path.EndsWith("/commonMessageGroup/getUnreadMessageNum") ? TestServer.Ok("3") : null))
            {
                AppVersion.SetLoginUrl(server.Url);
                RequestService.UpdateToken("t-unread");

                var result = await AppServices.Resolve<IUnReadMsgDataService>().UnReadMessageAsync();

                Assert.Equal("3", result.Result);
                Assert.Equal("t-unread", server.Requests.Single(r => r.Path.EndsWith("/getUnreadMessageNum")).Token);
            }
        }

        [Fact]
        public async Task AuditLog_PostsLevelDescriptionAndCaller()
        {
            using (var server = new TestServer(r => r.Path == "/api/course/api/v1/courseClient/necipub/addLog" ? TestServer.Ok(new { id = "log1" }) : null))
            {
                AppVersion.SetLoginUrl(server.Url);

                var result = await AppServices.Resolve<IAuditingStoreService>().SaveInfoAsync("安装", "{}", ELogLevel.Install);

                Assert.Equal(0, result.Code);
                var body = JObject.Parse(server.Requests.Single(r => r.Body.Contains("安装")).Body);
                Assert.Equal("Install", (string)body["logLevel"]);
                Assert.Equal("WELDEDEX.TeacherSpace", (string)body["softwareType"]);
                Assert.Contains(nameof(MessageAndAuditTests), (string)body["className"]);
            }
        }

        [Fact]
        public async Task AuditLog_ServerDown_GivesAnErrorCode()
        {
            var server = new TestServer(r => null);
            server.Dispose();
            AppVersion.SetLoginUrl(server.Url);

            var result = await AppServices.Resolve<IAuditingStoreService>().SaveInfoAsync("安装");

            Assert.Equal(-1, result.Code);
        }
    }
}
