using System.Linq;
using Newtonsoft.Json.Linq;
using WELDEDEX.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.Common.HelperCommon;
using WELDEDEX.TeacherSpace.Core.Model;
using Xunit;

namespace TeacherSpace.Tests.Application
{
    [Collection("AppVersion")]
    public class LoginServiceTests
    {
        private static string Platform(TestServer.Request r)
        {
            switch (r.Path)
            {
                case "/api/auth/api/v1/user/login":
                    var body = JObject.Parse(r.Body);
                    return (string)body["password"] == MD5Helper.GetMD5("secret")
                        ? TestServer.Ok(new { user = new { id = "u1", humanName = "Teacher", token = "t-account" } })
                        : "{\"code\":1,\"message\":\"用户名或密码错误\"}";
                case "/api/auth/api/v1/user/getOneCode":
                    return "{\"code\":0,\"message\":\"验证码已发送\"}";
                case "/api/auth/api/v1/user/shortMessageLogin":
                    return TestServer.Ok(new { user = new { id = "u1", token = "t-sms" } });
            }
            return null;
        }

        [Fact]
        public void AccountLogin_PostsTheAccountAndGivesTheUser()
        {
            using (var server = new TestServer(Platform))
            {
                AppVersion.SetLoginUrl(server.Url);
                var message = "";
                var loginInfo = new LoginInfo { userName = "teacher", password = MD5Helper.GetMD5("secret"), subSystemId = 2, tenantId = "" };

                var user = AppServices.Resolve<ILoginService>().AccountLogin(loginInfo, ref message);

                Assert.Equal("t-account", user.user.token);
                var request = server.Requests.Single(r => r.Path.EndsWith("/user/login"));
                Assert.Equal("POST", request.Method);
                var body = JObject.Parse(request.Body);
                Assert.Equal("teacher", (string)body["userName"]);
                Assert.Equal(2, (int)body["subSystemId"]);
            }
        }

        [Fact]
        public void ShortMessageLogin_LogsInWithTheCodeSentToThePhone()
        {
            using (var server = new TestServer(Platform))
            {
                AppVersion.SetLoginUrl(server.Url);
                var login = AppServices.Resolve<ILoginService>();
                var message = "";

                Assert.Equal("验证码已发送", login.GetOneCode("13800000000", "1"));
                var user = login.ShortMessageLogin(new LoginInfo { userName = "13800000000", password = "1234", subSystemId = 2 }, ref message);

                Assert.Equal("t-sms", user.user.token);
                Assert.Contains("telNum=13800000000", server.Requests.Single(r => r.Path.EndsWith("/getOneCode")).Query);
                Assert.Equal("1234", (string)JObject.Parse(server.Requests.Single(r => r.Path.EndsWith("/shortMessageLogin")).Body)["password"]);
            }
        }

        [Fact]
        public void AccountLogin_RefusedByTheServer_GivesItsMessage()
        {
            using (var server = new TestServer(Platform))
            {
                AppVersion.SetLoginUrl(server.Url);
                var message = "";

                var user = AppServices.Resolve<ILoginService>().AccountLogin(new LoginInfo { userName = "teacher", password = "wrong" }, ref message);

                Assert.Null(user);
                Assert.Equal("用户名或密码错误", message);
            }
        }

        [Fact]
        public void AccountLogin_ServerDown_GivesTheNetworkMessage()
        {
            var server = new TestServer(Platform);
            server.Dispose();
            AppVersion.SetLoginUrl(server.Url);
            var message = "";

            var user = AppServices.Resolve<ILoginService>().AccountLogin(new LoginInfo { userName = "teacher" }, ref message);

            Assert.Null(user);
            Assert.Equal("登录失败，可能网络有问题", message);
        }
    }
}
