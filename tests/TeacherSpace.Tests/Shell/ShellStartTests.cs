using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using WELDEDEX.TeacherSpace.Common.HelperCommon;
using Xunit;

namespace TeacherSpace.Tests.Shell
{
    /// <summary>
    /// The server address as the client's start sets it from its App.config, before any service is touched.
    /// </summary>
    [Collection("AppVersion")]
    public class ShellStartTests
    {
        private static string Setting(string key)
        {
            var dir = Path.GetDirectoryName(typeof(ShellStartTests).Assembly.Location);
            var config = XDocument.Load(Path.Combine(dir, "WELDEDEX.TeacherSpace.exe.config"));
            return config.Descendants("add").Single(a => (string)a.Attribute("key") == key).Attribute("value").Value;
        }

        [Fact]
        public void Start_TakesTheServerFromWebAddress()
        {
            AppVersion.SetLoginUrl(Setting("webAddress"));

            Assert.Equal("http://127.0.0.1/", AppVersion.BaseAddress);
            Assert.Equal("http://127.0.0.1/zjyzwebmain/#/login?from=pc", AppVersion.GetLoginUrl());
            Assert.StartsWith("http://127.0.0.1/", Setting("phoneAddress"));
            Assert.StartsWith("http://127.0.0.1/", Setting("WxQRcodeUrl"));
        }

        [Fact]
        public void LoginUrl_BeforeAnyAddressIsSet_IsBuiltFromTheDefaultServer()
        {
            var loginUrl = typeof(AppVersion).GetProperty("LoginUrl", BindingFlags.NonPublic | BindingFlags.Static);
            var isFullUrl = typeof(AppVersion).GetProperty("IsFullUrl", BindingFlags.NonPublic | BindingFlags.Static);
            var saved = loginUrl.GetValue(null);
            var savedFull = isFullUrl.GetValue(null);
            try
            {
                loginUrl.SetValue(null, null);
                isFullUrl.SetValue(null, false);
                var url = AppVersion.GetLoginUrl();

                Assert.StartsWith(AppVersion.BaseAddress, url);
                Assert.EndsWith("#/login?from=pc", url);
            }
            finally
            {
                loginUrl.SetValue(null, saved);
                isFullUrl.SetValue(null, savedFull);
            }
        }
    }
}
