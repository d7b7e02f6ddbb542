using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.CSharp;
using Newtonsoft.Json;
using WELDEDEX.TeacherSpace.Common.HelperCommon;
using WELDEDEX.TeacherSpace.Common.VersionUpdate;
using Xunit;

namespace TeacherSpace.Tests.Common
{
    /// <summary>
    /// The client's update as the settings window starts it (Updater.Update), carried out by autoUpdate.exe from the
    /// client's build output. Updater takes the client's folder and name from the entry program, which the test host
    /// lacks, so the update runs in an application domain of its own whose entry program sits in a client folder; a
    /// small program stands in for the client and the setup wrapper there and writes down how it was started.
    /// </summary>
    public class ClientUpdateTests
    {
        public class ClientDomain : MarshalByRefObject
        {
            public void Update(string server, bool canSkipInstall)
            {
                AppVersion.SetLoginUrl(server);
                Updater.Update(canSkipInstall);
            }
        }

        private sealed class Client : IDisposable
        {
            public readonly string Dir = Path.Combine(Path.GetTempPath(), "client-" + Guid.NewGuid().ToString("N"));
            private readonly AppDomain domain;
            public readonly ClientDomain Updater;

            public Client()
            {
                Directory.CreateDirectory(Dir);
                var output = Path.GetDirectoryName(typeof(Client).Assembly.Location);
                foreach (var name in new[] { "autoUpdate.exe", "autoUpdate.exe.config", "Newtonsoft.Json.dll", "NLog.dll", "Nlog.config", "WELDEDEX.TeacherSpace.Common.dll", "TeacherSpace.Tests.dll" })
                    File.Copy(Path.Combine(output, name), Path.Combine(Dir, name));
                var program = "class P { static int Main(string[] a) { System.IO.File.AppendAllText(System.AppDomain.CurrentDomain.BaseDirectory + \"/started.txt\", " +
                              "System.IO.Path.GetFileName(System.Reflection.Assembly.GetEntryAssembly().Location) + \" \" + string.Join(\" \", a) + \"\\n\"); return 0; } }";
                var exe = Path.Combine(Dir, "WELDEDEX.TeacherSpace.exe");
                var result = new CSharpCodeProvider().CompileAssemblyFromSource(new CompilerParameters { GenerateExecutable = true, OutputAssembly = exe }, program);
                Assert.False(result.Errors.HasErrors);
                File.Copy(exe, Path.Combine(Dir, "WELDEDEX.TeacherSpace.Setup.exe"));
                domain = AppDomain.CreateDomain("client", null, new AppDomainSetup { ApplicationBase = Dir });
                domain.ExecuteAssembly(exe);
                Updater = (ClientDomain)domain.CreateInstanceAndUnwrap(typeof(ClientDomain).Assembly.FullName, typeof(ClientDomain).FullName);
            }

            public string Package => Path.Combine(Dir, "ClientUpdate", "setup.exe");

            /// <summary>The starts written down, once there are <paramref name="count"/> of them (at most a minute).</summary>
            public string[] Started(int count)
            {
                var file = Path.Combine(Dir, "started.txt");
                var watch = Stopwatch.StartNew();
                while (watch.Elapsed < TimeSpan.FromMinutes(1) && (!File.Exists(file) || File.ReadAllLines(file).Length < count))
                    Thread.Sleep(100);
                return File.ReadAllLines(file);
            }

            /// <summary>HotFixConfig.json once autoUpdate has written the package into it (at most a minute).</summary>
            public HotfixConfig Record(bool installed)
            {
                var watch = Stopwatch.StartNew();
                while (true)
                {
                    try
                    {
                        var record = JsonConvert.DeserializeObject<HotfixConfig>(File.ReadAllText(Path.Combine(Dir, "ClientUpdate", "HotFixConfig.json")));
                        if (record?.FilePath != null && record.IsInstall == installed)
                            return record;
                    }
                    catch (Exception) when (watch.Elapsed < TimeSpan.FromMinutes(1))
                    {
                    }
                    Assert.True(watch.Elapsed < TimeSpan.FromMinutes(1), "autoUpdate wrote no record");
                    Thread.Sleep(100);
                }
            }

            public void Dispose()
            {
                AppDomain.Unload(domain);
                Directory.Delete(Dir, true);
            }
        }

        private static TestServer Server()
        {
            TestServer server = null;
            server = new TestServer(r => r.Path.EndsWith("/getAppVersion")
                ? TestServer.Ok(new { versionCode = "9.9.9.9", versionName = "9.9.9", title = "9.9.9", downloadUrl = server.Url + "files/setup.exe" })
                : r.Path == "/files/setup.exe" ? "the package" : null);
            return server;
        }

        [Fact]
        public void Update_DownloadsThePackage_AndInstallsItThroughTheSetupWrapper()
        {
            using (var server = Server())
            using (var client = new Client())
            {
                client.Updater.Update(server.Url, false);

                var started = client.Started(3);
                Assert.Equal(new[] { "WELDEDEX.TeacherSpace.exe ", "WELDEDEX.TeacherSpace.Setup.exe " + client.Package, "WELDEDEX.TeacherSpace.exe " }, started);
                Assert.Equal("the package", File.ReadAllText(client.Package));
                var record = client.Record(true);
                Assert.Equal(client.Package, Path.GetFullPath(record.FilePath));
                Assert.Equal("9.9.9.9", record.LastVersion);
            }
        }

        [Fact]
        public void Update_SkippingInstall_LeavesThePackageWaiting_ALaterUpdateInstallsIt()
        {
            using (var server = Server())
            using (var client = new Client())
            {
                client.Updater.Update(server.Url, true);

                var waiting = client.Record(false);
                Assert.Equal(client.Package, Path.GetFullPath(waiting.FilePath));
                Assert.Equal("9.9.9.9", waiting.LastVersion);
                Assert.Single(client.Started(1));

                client.Updater.Update(server.Url, false);

                Assert.Equal("WELDEDEX.TeacherSpace.Setup.exe " + client.Package, client.Started(3)[1]);
                Assert.True(client.Record(true).IsInstall);
                Assert.Single(server.Requests, r => r.Path == "/files/setup.exe");
            }
        }
    }
}
