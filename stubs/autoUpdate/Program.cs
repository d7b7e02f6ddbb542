// Stand-in for autoUpdate.exe, the teacher client's separate update program (not in the repository), which
// Updater copies into the update folder and starts with "update" or "install" and eleven base64 arguments.
// update: downloads the package into the update folder and records it in HotFixConfig.json, then installs
// unless told to skip; install: runs the package through WELDEDEX.TeacherSpace.Setup.exe from the client's
// folder, marks it installed on exit code 0 (a cancel, 2, is recorded as LastCancelTime) and starts the client again.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace autoUpdate
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            try
            {
                // CallExeName, updateDir, mainDir, AppName, AppVersion, Desc, Title, IsForceUpdate, IsSkipInstall, AppVersionName, downFileUrl
                var a = args.Skip(1).Select(s => Encoding.UTF8.GetString(Convert.FromBase64String(s))).ToArray();
                string callExeName = a[0], updateDir = a[1], mainDir = a[2];
                var configFile = Path.Combine(updateDir, "HotFixConfig.json");
                if (args[0] == "update")
                {
                    var url = a[10];
                    var package = Path.Combine(updateDir, Path.GetFileName(new Uri(url).LocalPath));
                    using (var client = new WebClient())
                        client.DownloadFile(url, package);
                    var record = new JObject { ["LastVersion"] = a[4], ["FilePath"] = package, ["IsInstall"] = false, ["Desc"] = a[5] };
                    File.WriteAllText(configFile, record.ToString());
                    if (bool.Parse(a[8]))
                        return 0;
                }

                var config = JObject.Parse(File.ReadAllText(configFile));
                var setup = Process.Start(new ProcessStartInfo(Path.Combine(mainDir, "WELDEDEX.TeacherSpace.Setup.exe"))
                {
                    UseShellExecute = false,
                    WorkingDirectory = mainDir,
                    Arguments = "\"" + (string)config["FilePath"] + "\"",
                });
                setup.WaitForExit();
                if (setup.ExitCode == 0)
                    config["IsInstall"] = true;
                else if (setup.ExitCode == 2)
                    config["LastCancelTime"] = DateTime.Now;
                File.WriteAllText(configFile, config.ToString());
                Process.Start(new ProcessStartInfo(Path.Combine(mainDir, callExeName + ".exe")) { UseShellExecute = false, WorkingDirectory = mainDir });
                return setup.ExitCode;
            }
            catch (Exception e)
            {
                NLog.LogManager.GetCurrentClassLogger().Error(e, "update failed");
                return 1;
            }
        }
    }
}
