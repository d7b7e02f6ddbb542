using System;
using System.IO;
using System.Linq;
using SELMELIO.DataAnalytics.Activity;
using SELMELIO.DataAnalytics.Bootstrap;
using SELMELIO.Logs;
using SELMELIO.Utilities;
using SELMELIO.WpfConverters;
using Xunit;

namespace TeacherSpace.Tests
{
    /// <summary>Logging, the local usage recorder and the small conversions the reader relies on.</summary>
    [Collection("LogFolder")]
    public class BaseHelpersTests : IDisposable
    {
        private readonly string mOldFolder = LogHelper.LogFolder;
        private readonly string mDir = Path.Combine(Path.GetTempPath(), "selmelio-log-" + Guid.NewGuid().ToString("N"));

        public BaseHelpersTests()
        {
            LogHelper.LogFolder = mDir;
        }

        public void Dispose()
        {
            LogHelper.LogFolder = mOldFolder;
            if (Directory.Exists(mDir))
            {
                Directory.Delete(mDir, true);
            }
        }

        [Fact]
        public void LogLinesGoToTheDaysFileInTheLogFolder()
        {
            LogHelper.Instance.Error("open failed");
            LogHelper.WriteLog("opened");

            string text = File.ReadAllText(Path.Combine(mDir, "log_" + DateTime.Now.ToString("yyyyMMdd") + ".log"));
            Assert.Contains("[ERROR] open failed", text);
            Assert.Contains("[INFO] opened", text);
        }

        [Fact]
        public void TrackerKeepsEventsLocallyUntilSync()
        {
            TrackerManager.Tracker.OnEvent(new EventActivity { ActionId = "jx200005", Passive = "tb1", FromPos = "a.b" });
            string file = Path.Combine(mDir, "events_" + DateTime.Now.ToString("yyyyMMdd") + ".jsonl");
            Assert.False(File.Exists(file));

            TrackerManager.Tracker.NotifySync();

            Assert.Contains("\"ActionId\":\"jx200005\"", File.ReadAllText(file));
        }

        [Fact]
        public void NumbersAndFlagsAreReadLeniently()
        {
            Assert.True(MathConverter.TryObjectToFloat("12.5", out float f) && f == 12.5f);
            Assert.False(MathConverter.TryObjectToFloat("x", out _));
            Assert.Equal(3, StringUtil.To<int>("3", 0));
            Assert.Equal(0, StringUtil.To<int>(null, 0));
            Assert.True(StringHelper.IsContain("6", 2));
            Assert.True(StringHelper.IsContain("1,4", 4));
            Assert.False(StringHelper.IsContain("1,4", 2));
        }
    }
}
