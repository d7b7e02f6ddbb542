using System.IO;
using WELDEDEX.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.Core;
using Xunit;

namespace TeacherSpace.Tests.Shell
{
    /// <summary>
    /// Options chosen in the settings window or the close dialog, saved by DataManager and read at the next start.
    /// </summary>
    [Collection("Options")]
    public class OptionsTests
    {
        private static string OptionsFile => Path.Combine(TeacherSpaceCoreConst.GetLocalDataFolder(), "ConfigOptions.dat");

        [Fact]
        public void Options_SavedNow_AreReadAtTheNextStart()
        {
            var now = new DataManager();
            var options = now.LoadOptions();
            options.Normal.CloseQuit = false;
            options.Normal.Remember = true;
            options.Normal.IsGPUForbidden = true;
            now.SaveOptions();

            var next = new DataManager().LoadOptions();

            Assert.False(next.Normal.CloseQuit);
            Assert.True(next.Normal.Remember);
            Assert.True(next.Normal.IsGPUForbidden);
        }

        [Fact]
        public void Options_FromADamagedFile_AreTheDefaults_CloseQuits()
        {
            File.WriteAllText(OptionsFile, "{ not json");

            var options = new DataManager().LoadOptions();

            Assert.True(options.Normal.CloseQuit);
            Assert.False(options.Normal.Remember);
            Assert.False(options.Normal.IsGPUForbidden);
        }
    }
}
