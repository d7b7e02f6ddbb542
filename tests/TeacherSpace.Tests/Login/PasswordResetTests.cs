using System.Linq;
using Newtonsoft.Json.Linq;
using TeacherSpace.Tests.Application;
using WELDEDEX.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.Common.HelperCommon;
using WELDEDEX.TeacherSpace.Core.Model;
using Xunit;

namespace TeacherSpace.Tests.Login
{
    /// <summary>
    /// Forgotten password as RetrievePwdWindowModel and ImportNewPwdViewModel drive it: code to the phone,
    /// identity check with the code, new password (MD5) with the same code.
    /// </summary>
    [Collection("AppVersion")]
    public class PasswordResetTests
    {
        private static string Platform(TestServer.Request r)
        {
            switch (r.Path)
            {
                case "/api/auth/api/v1/user/forgetPassword":
                    return TestServer.Ok("");
                case "/api/auth/api/v1/user/verifyUserInfo":
                    return (string)JObject.Parse(r.Body)["code"] == "6543"
                        ? TestServer.Ok("")
                        : "{\"code\":1,\"message\":\"验证码错误\"}";
                case "/api/auth/api/v1/user/updatePassword":
                    return TestServer.Ok("");
            }
            return null;
        }

        [Fact]
        public void ResetByPhone_SendsTheCodeChecksItAndSetsTheNewPassword()
        {
            using (var server = new TestServer(Platform))
            {
                AppVersion.SetLoginUrl(server.Url);
                var login = AppServices.Resolve<ILoginService>();
                var message = "";

                Assert.True(string.IsNullOrEmpty(login.GetcodeForgetPassword("13800000000", "telNum")));
                login.VerifyUserInfo(new VerifyUserInfo { code = "6543", email = "", operatingMode = "platform", telNum = "13800000000", verifyIdentity = 1 }, ref message);
                Assert.Equal("", message);
                login.UpdatePassword(new UpdatePasswordInfo
                {
                    code = "6543",
                    email = "",
                    telNum = "13800000000",
                    password = MD5Helper.GetMD5("NewPass123"),
                    repeatPassword = MD5Helper.GetMD5("NewPass123")
                }, ref message);
                Assert.Equal("", message);

                Assert.Contains("telNum=13800000000", server.Requests.Single(r => r.Path.EndsWith("/forgetPassword")).Query);
                var update = JObject.Parse(server.Requests.Single(r => r.Path.EndsWith("/updatePassword")).Body);
                Assert.Equal(MD5Helper.GetMD5("NewPass123"), (string)update["password"]);
                Assert.Equal("6543", (string)update["code"]);
                Assert.Equal("13800000000", (string)update["telNum"]);
            }
        }

        [Fact]
        public void WrongCode_GivesTheServersMessage()
        {
            using (var server = new TestServer(Platform))
            {
                AppVersion.SetLoginUrl(server.Url);
                var message = "";

                AppServices.Resolve<ILoginService>().VerifyUserInfo(new VerifyUserInfo { code = "0000", email = "a@b.com", operatingMode = "platform", telNum = "", verifyIdentity = 1 }, ref message);

                Assert.Equal("验证码错误", message);
            }
        }
    }
}
