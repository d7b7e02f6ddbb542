using System;
using Newtonsoft.Json;
using SELMELIO.SelvaRa.Common;
using Xunit;

namespace TeacherSpace.Tests.Utility
{
    /// <summary>LoginHelper's SDK login against a local server, and the token that later requests carry.</summary>
    public class LoginHelperTests
    {
        [Fact]
        public void LoginKeepsTokenAndLaterRequestsCarryIt()
        {
            string answer = JsonConvert.SerializeObject(new
            {
                statusCode = "200",
                msg = "ok",
                dataMap = new { access_token = new { access_token = "tk-1", user_id = "u-9" }, user_bean = new { } }
            });
            using (var server = new TestServer(r => r.Path.EndsWith("/auth/login.json") ? answer : "{}"))
            {
                ConfigHelper.WebServerUrl = server.Url;
                try
                {
                    var result = LoginHelper.RequestLogin("code-5", "", "u-9", "c-1");

                    Assert.Equal("tk-1", result.Data.AccToken.Token);
                    Assert.Equal("u-9", result.Data.AccToken.UserId);
                    Assert.Contains("code=code-5", server.Requests[0].Body);
                    Assert.Contains("client_id=c-1", server.Requests[0].Body);

                    WebRequestHelper.HttpGetRequest(lanvoto.utility.WebApiConstants.LIST_RESOURCE_URL + "?userId=u-9");
                    Assert.Equal("/resource/user/list.json", server.Requests[1].Path);
                    Assert.Contains("access_token=tk-1", server.Requests[1].Query);
                }
                finally
                {
                    HttpHelper.AccessToken = null;
                    ConfigHelper.WebServerUrl = null;
                }
            }
        }

        [Fact]
        public void FailedLoginKeepsNoToken()
        {
            using (var server = new TestServer(r => JsonConvert.SerializeObject(new { statusCode = "401", msg = "bad code" })))
            {
                ConfigHelper.WebServerUrl = server.Url;
                try
                {
                    var result = LoginHelper.RequestLogin("wrong", "", "u-9", "c-1");

                    Assert.Equal("401", result.Code);
                    Assert.Null(HttpHelper.AccessToken);
                }
                finally
                {
                    ConfigHelper.WebServerUrl = null;
                }
            }
        }
    }
}
