using System;
using System.Linq;
using Newtonsoft.Json;
using WELDEDEX.TeacherSpace.Common.HelperCommon;
using WELDEDEX.TeacherSpace.Common.VersionUpdate;
using Xunit;

namespace TeacherSpace.Tests.Common
{
    [Collection("AppVersion")]
    public class UpdaterTests
    {
        [Theory]
        [InlineData("1.5.0.0", "1.5.0")]
        [InlineData("1.4.0.1", "")]
        [InlineData("1.3.9", "")]
        [InlineData("1.5", "1.5.0")]
        public void UpdateCheck_OffersOnlyANewerVersion(string serverVersion, string offered)
        {
            var answer = JsonConvert.SerializeObject(new { code = "0", result = new { versionCode = serverVersion, versionName = "1.5.0", downloadUrl = "setup.exe" } });
            using (var server = new TestServer(r => r.Path == "/api/conf/api/v1/appVersion/portalpub/getAppVersion" ? answer : null))
            {
                AppVersion.SetLoginUrl(server.Url);

                Assert.Equal(offered, Updater.GetNewVersion());
                var query = server.Requests.Single(r => r.Path.EndsWith("/getAppVersion")).Query;
                Assert.Contains("appCode=weldedex_teacher_space_windows", query);
                Assert.Contains("versionCode=" + AppVersion.VERSION_CODE, query);
            }
        }

        [Fact]
        public void UpdateCheck_ServerDown_OffersNothing()
        {
            var server = new TestServer(r => null);
            server.Dispose();
            AppVersion.SetLoginUrl(server.Url);

            Assert.Equal("", Updater.GetNewVersion());
        }

        [Theory]
        [InlineData("2.1.0")]
        [InlineData("2.0.9")]
        public void PlugInUpdate_SameOrOlderServerVersion_DoesNotUpdate(string serverVersion)
        {
            // the plug-in (version 2.1) has its own Updater; its UpdateInfo has the same full name as the client's
            var updater = IxneRix.updater.Updater.Instance;
            var info = Activator.CreateInstance(updater.GetType().Assembly.GetType("IxneRix.updater.UpdateInfo"));
            info.GetType().GetProperty("AppVersion").SetValue(info, serverVersion);

            Assert.False((bool)updater.GetType().GetMethod("StartUpdate").Invoke(updater, new[] { info }));
        }
    }
}
