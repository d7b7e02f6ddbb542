/*
 * Checks a version server for a newer build and, when one exists, stages a separate updater
 * executable beside the application folder and runs it, blocking until it exits. CheckUpdateStatus
 * sends the app code, platform and current version, maps the JSON result into an UpdateInfo and
 * hands it to the shared instance's StartUpdate. Any exception on that path is logged and sent to
 * the auditing service, and the result stays false. StartUpdate compares four-part versions,
 * copies the updater and its libraries into a ReaderUpdate folder, and passes paths and version
 * data as Base64 arguments.
 */
using System;
using System.IO;
using System.Reflection;

using System.Windows;
using System.Net.NetworkInformation;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IxneRix.utils;

using System.Diagnostics;
using System.Text;
using IxneRix.Common;
using IxneRix.constant;
using System.Collections.Generic;
using IxneRix.WeldedexApplication;

namespace IxneRix.updater
{
    public class Updater
    {
        /// <summary>
        /// Created on first read of Instance and reused afterwards, so CheckUpdateStatus always
        /// goes through the same object and its cached CallExeName.
        /// </summary>
        private static Updater _instance;
        public bool UpdateFinished = false;
        /// <summary>
        /// Filled lazily by CallExeName from the entry assembly path.
        /// </summary>
        private string _callExeName = null;
        /// <summary>  单例。现在看来已经没有什么必要了。 </summary>
        public static Updater Instance
        {
            get
            {
                if (_instance == null) { _instance = new Updater(); }
                return _instance;
            }
        }

        /// <summary>
        /// Returns true only when StartUpdate found a newer version and its updater process has
        /// exited. Returns false when the version is not newer or when any step throws.
        /// </summary>
        public static bool CheckUpdateStatus()
        {
            AuditingStoreService auditingProxy = new IxneRix.WeldedexApplication.AuditingStoreService();
            bool updateFlag = false;
        
                try
                {
                    string localUrl = "";
                    // When AppConstants.ENV is "-2", the URL stays empty and the request is still
                    // made with "".
                    if (!"-2".Equals(AppConstants.ENV))
                    {
                        localUrl = AppService.GetUpdateUrl();
                    }
                    Dictionary<string, string> dicPar = new Dictionary<string, string>();
                    dicPar.Add("appCode", "lantevan");
                    dicPar.Add("platform", "windows");
                    dicPar.Add("versionCode", AppConstants.VERSION);
                    // The server reply must wrap the version data in a result property. A null
                    // result is turned into an exception below, so it reaches the same logging
                    // path as network errors.
                    VersionResponse versionResponse = JsonConvert.DeserializeObject<VersionResponse>(HttpHelper0.Get(localUrl, dicPar));
                    VersionInfo versionInfo = versionResponse.result;
                    if (versionInfo == null)
                    {
                        throw new Exception("从服务器获取版本失败 " + localUrl);
                    }
                    UpdateInfo updateInfo = new UpdateInfo();
                    // A missing appId or memo gets a fixed fallback, so StartUpdate never encodes
                    // a null name or description. downloadUrl has no fallback and is passed on as
                    // received.
                    updateInfo.AppName = versionInfo.appId==null? "lantevan":versionInfo.appId;
                    updateInfo.AppVersion = versionInfo.versionCode;
                    updateInfo.RequiredMinVersion = versionInfo.versionCode;
                    updateInfo.Desc = versionInfo.memo==null? "V1.0版本,性能优化" : versionInfo.memo;
                    updateInfo.MD5 = Guid.NewGuid();
                    updateInfo.downFileUrl = versionInfo.downloadUrl;

                    updateFlag = Updater.Instance.StartUpdate(updateInfo);
                }
                catch (Exception ex)
                {
                    App.Logger.Error(ex, "本地更新失败了");
                    // The audit record is sent without awaiting it, and the method goes on to
                    // return false.
                    auditingProxy.SaveAsync("", "本地更新失败了", ex, "");
                }
         

            return updateFlag;
        }
        /// <summary>  更新版本 </summary>
        /// <param name="updateInfo">  更新的信息（在进这个函数前已经判断过是否需要更新） </param>
        /// <returns>  执行结果 </returns>
        public bool StartUpdate(UpdateInfo updateInfo)
        {


            //获取有效的build版本
            if (FullVersion(CurrentVersion) >= FullVersion(new Version(updateInfo.AppVersion)))
                return false;

            #region 复制更新程序到ReaderUpdate目录下
            // This is the directory of the entry executable. For example, "C:\App\bin\Reader.exe"
            // gives "C:\App\bin".
            var thisInfo = Assembly.GetEntryAssembly().Location.Substring(0, Assembly.GetEntryAssembly().Location.LastIndexOf(Path.DirectorySeparatorChar));
            var toExePath = Path.Combine(thisInfo);
            // This cuts to the parent folder and appends ReaderUpdate. For example, "C:\App\bin"
            // gives "C:\App\ReaderUpdate", a sibling of the app folder.
            var updateExePath = Path.Combine(Path.Combine(toExePath.Substring(0, toExePath.LastIndexOf(Path.DirectorySeparatorChar) + 1)), "ReaderUpdate");
            if (!Directory.Exists(updateExePath))
            {
                Directory.CreateDirectory(updateExePath);
            }

            var updateexePath = Path.Combine(updateExePath, "WelvalioReaderUpdate.exe");
            try
            {
                // Each copy overwrites any earlier staged file. A missing source file throws, and
                // the exception propagates to the caller.
                File.Copy(Path.Combine(toExePath, "WelvalioReaderUpdate.exe"), updateexePath, true);
                File.Copy(Path.Combine(toExePath, "WelvalioReaderUpdate.exe.config"), Path.Combine(updateExePath, "WelvalioReaderUpdate.exe.config"), true);
                File.Copy(Path.Combine(toExePath, "Newtonsoft.Json.dll"), Path.Combine(updateExePath, "Newtonsoft.Json.dll"), true);
                File.Copy(Path.Combine(toExePath, "Nlog.config"), Path.Combine(updateExePath, "Nlog.config"), true);
                File.Copy(Path.Combine(toExePath, "NLog.dll"), Path.Combine(updateExePath, "NLog.dll"), true);
            }
            catch (Exception ex)
            {
                throw;
            }
            #endregion

            #region 运行更新程序
            var psi = new ProcessStartInfo(updateexePath);
            psi.UseShellExecute = true;
            // 库文件的在子文件目录中启动
            psi.WorkingDirectory = updateexePath.Substring(0, updateexePath.LastIndexOf(Path.DirectorySeparatorChar));
            updateInfo.Desc = updateInfo.Desc;
            // The argument order is "update", caller name, staging folder, app folder, app name,
            // version, description, download URL. Base64 contains no spaces, so paths with spaces
            // stay single arguments. An empty description is sent as the literal "test".
            psi.Arguments =
                "update" + " " +
                Convert.ToBase64String(Encoding.UTF8.GetBytes(CallExeName)) + " " +
                Convert.ToBase64String(Encoding.UTF8.GetBytes(updateExePath)) + " " +
                Convert.ToBase64String(Encoding.UTF8.GetBytes(toExePath)) + " " +
                Convert.ToBase64String(Encoding.UTF8.GetBytes(updateInfo.AppName)) + " " +
                Convert.ToBase64String(Encoding.UTF8.GetBytes(updateInfo.AppVersion)) + " " +
                (string.IsNullOrEmpty(updateInfo.Desc) ? "test" : Convert.ToBase64String(Encoding.UTF8.GetBytes(updateInfo.Desc)))
                + " " + Convert.ToBase64String(Encoding.UTF8.GetBytes(updateInfo.downFileUrl))
                ;
            var p = Process.Start(psi);
            // This blocks the calling thread until the updater process ends.
            p.WaitForExit();
            #endregion


            return true;
        }

        public string CallExeName
        {
            get
            {
                if (string.IsNullOrEmpty(_callExeName))
                {
                    // This keeps the file name after the last separator and removes ".exe". For
                    // example, "C:\App\bin\Reader.exe" gives "Reader".
                    _callExeName = Assembly.GetEntryAssembly().Location.Substring(Assembly.GetEntryAssembly().Location.LastIndexOf(Path.DirectorySeparatorChar) + 1).Replace(".exe", "");
                }
                return _callExeName;
            }
        }

        /// <summary>  App当前版本 </summary>
        public virtual Version CurrentVersion
        {
            // VERSION is parsed on every read, and a malformed string throws.
            get { return new Version(AppConstants.VERSION); }
        }

        /// <summary>  补齐四段再比较："2.1" 与 "2.1.0" 是同一版本 </summary>
        private static Version FullVersion(Version version)
        {
            // Version reports absent parts as -1, which sorts below 0. Without padding, "2.1"
            // would compare lower than "2.1.0".
            return new Version(version.Major, version.Minor, Math.Max(version.Build, 0), Math.Max(version.Revision, 0));
        }

        /// <summary>  App当前的路径(更新也是在这个路径内) </summary>
        public virtual string CurrentApplicationDirectory
        {
            // This is the same folder that StartUpdate derives by hand as toExePath.
            get { return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location); }
        }
    }
}
