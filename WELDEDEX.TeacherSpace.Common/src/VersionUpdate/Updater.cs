/*
 * Asks a version service for a newer client build and hands the work to a separate autoUpdate.exe
 * process. Update records the skip flag, stores the server's version record in the static
 * VersionInfo and passes it to StartUpdate. StartUpdate returns unless the server version is
 * newer; otherwise it copies the updater and its support files into the ClientUpdate folder and
 * launches it there. A package that was downloaded but not yet installed, tracked in
 * HotFixConfig.json in that folder, is launched in install mode instead of update mode.
 * IsForceUpdate reads the VersionInfo from the last Update call, so it can only return true after
 * Update has run.
 */
using Newtonsoft.Json;
using IxneRix.updater;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using WELDEDEX.TeacherSpace.Common.HelperCommon;


namespace WELDEDEX.TeacherSpace.Common.VersionUpdate
{
    /// <summary>
    /// 客户端版本更新
    /// </summary>
    public class Updater
    {
        /// <summary>
        /// Cached name of the entry executable, filled on the first read of CallExeName.
        /// </summary>
        private static string _callExeName;

        /// <summary>
        /// Set by Update, then read when deciding whether to skip a pending install and when
        /// building the updater arguments.
        /// </summary>
        public static bool IsSkipInstall = false;
        public static UpdateInfo VersionInfo;
        public static void Update(bool canSkipInstall = false)
        {
            IsSkipInstall = canSkipInstall;
            var updateInfo = GetUpdateInfo();
            // A null record, meaning there is nothing to download, is still stored in VersionInfo
            // but stops the flow here.
            VersionInfo = updateInfo;
            if (updateInfo != null)
            {
                StartUpdate(updateInfo);
            }
        }

        /// <summary>
        /// Sends the app code, the platform and the current version code. Returns null when the
        /// service gives no result or no download link. Any non-blank minimum version makes
        /// IsForceUpdate true.
        /// </summary>
        private static UpdateInfo GetUpdateInfo()
        {
            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("appCode", "weldedex_teacher_space_windows");
            para.Add("platform", "windows");
            para.Add("versionCode", AppVersion.VERSION_CODE);
            string respJson = HttpHelper0.Get(AppVersion.GetUpdateUrl(), para);
            VersionResponse resp = JsonConvert.DeserializeObject<VersionResponse>(respJson);
            VersionInfo versionInfo = resp.result;
            if (versionInfo == null || versionInfo.downloadUrl == null)
            {
                return null;
            }
            UpdateInfo info = new UpdateInfo()
            {
                AppName = versionInfo.appId != null ? versionInfo.appId : "lantevan",
                AppVersion = versionInfo.versionCode,
                RequiredMinVersion = versionInfo.minVersionCode,
                Desc = versionInfo.memo == null ? "版本更新,性能优化" : versionInfo.memo,
                MD5 = Guid.NewGuid(),
                downFileUrl = versionInfo.downloadUrl,
                IsForceUpdate = !string.IsNullOrWhiteSpace(versionInfo.minVersionCode),
                Title = versionInfo.title,
                AppVersionName = versionInfo.versionName,
            };
            return info;
        }

        public static string GetUpdateDir()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ClientUpdate");
        }

        /// <summary>
        /// 自动更新之前，先比较服务器版本是否比当前版本新；
        /// 当服务器版本比当前版本旧，则直接返回；
        /// 比当前版本新，进入更新服务器
        /// </summary>
        /// <param name="updateInfo"></param>
        public static void StartUpdate(UpdateInfo updateInfo)
        {
            // Stops unless the server version is strictly newer than the running one.
            if (!HasNewVersion(updateInfo.AppVersion))
            {
                return;
            }
            var mainDir = Path.Combine(new System.IO.FileInfo(Assembly.GetEntryAssembly().Location).Directory.FullName);
            var updateDir = GetUpdateDir();
            if (!Directory.Exists(updateDir))
            {
                Directory.CreateDirectory(updateDir);
            }
            var autoUpdateExePath = Path.Combine(updateDir, "autoUpdate.exe");
            try
            {
                // Copy failures are ignored, so the launch below uses whatever updater file the
                // update folder already holds.
                File.Copy(Path.Combine(mainDir, "autoUpdate.exe"), autoUpdateExePath, true);
                File.Copy(Path.Combine(mainDir, "autoUpdate.exe.config"), Path.Combine(updateDir, "autoUpdate.exe.config"), true);
                File.Copy(Path.Combine(mainDir, "Newtonsoft.Json.dll"), Path.Combine(updateDir, "Newtonsoft.Json.dll"), true);
                File.Copy(Path.Combine(mainDir, "Nlog.config"), Path.Combine(updateDir, "Nlog.config"), true);
                File.Copy(Path.Combine(mainDir, "NLog.dll"), Path.Combine(updateDir, "NLog.dll"), true);
            }
            catch (Exception e)
            {
            }

            //优先安装等待状态中的更新包
            if (!InstallUpdate(updateInfo))
            {
                ProcessStartInfo psi = new ProcessStartInfo(autoUpdateExePath);
                psi.UseShellExecute = false;
                psi.WorkingDirectory = autoUpdateExePath.Substring(0, autoUpdateExePath.LastIndexOf(Path.DirectorySeparatorChar));
                // Every value is UTF-8 Base64 encoded, so paths with spaces and non-ASCII
                // descriptions arrive as single tokens. After the mode word the order is exe name,
                // update dir, main dir, app name, version, description, title, force flag, skip
                // flag, display version and download URL. InstallUpdate uses the same order.
                psi.Arguments = $"update {Convert.ToBase64String(Encoding.UTF8.GetBytes(CallExeName))} {Convert.ToBase64String(Encoding.UTF8.GetBytes(updateDir))} {Convert.ToBase64String(Encoding.UTF8.GetBytes(mainDir))} {Convert.ToBase64String(Encoding.UTF8.GetBytes(updateInfo.AppName))} {Convert.ToBase64String(Encoding.UTF8.GetBytes(updateInfo.AppVersion))} {Convert.ToBase64String(Encoding.UTF8.GetBytes(string.IsNullOrEmpty(updateInfo.Desc) ? "性能调优" : updateInfo.Desc))} {Convert.ToBase64String(Encoding.UTF8.GetBytes(string.IsNullOrEmpty(updateInfo.Title) ? "版本更新" : updateInfo.Title))} {Convert.ToBase64String(Encoding.UTF8.GetBytes(updateInfo.IsForceUpdate.ToString()))} {Convert.ToBase64String(Encoding.UTF8.GetBytes(IsSkipInstall.ToString()))} {Convert.ToBase64String(Encoding.UTF8.GetBytes(string.IsNullOrEmpty(updateInfo.AppVersionName) ? updateInfo.AppVersion : updateInfo.AppVersionName))} {Convert.ToBase64String(Encoding.UTF8.GetBytes(updateInfo.downFileUrl))}";
                Process.Start(psi);
            }
        }
        /// <summary>
        /// 安装更新	
        /// </summary>
        /// <param name="updateInfo"></param>
        /// <returns></returns>
        public static bool InstallUpdate(UpdateInfo updateInfo)
        {
            var config = LoadHotFixConfig();
            // LoadHotFixConfig never returns null, so this test passes only when the saved record
            // names an existing package file that is not yet installed.
            if (config != null && !config.IsInstall && config.FilePath.IsNotNullOrEmpty() && File.Exists(config.FilePath))
            {
                // A package saved for another version is deleted, with errors ignored, and false
                // tells StartUpdate to download afresh.
                if (config.LastVersion != updateInfo.AppVersion)
                {
                    // 程序补丁与当前版本不相同，将修改文件状态为未安装，重新下载程序并安装
                    try
                    {
                        File.Delete(config.FilePath);
                    }
                    catch (Exception e)
                    {
                        // ignored
                    }
                    return false;
                }

                // After a user cancel, a run that may skip the install clears the cancel time and
                // returns true without launching anything, so StartUpdate launches nothing this
                // time either.
                if (config.LastCancelTime.HasValue && IsSkipInstall)
                {
                    //清除用户取消更新的标记，本次跳过安装
                    config.LastCancelTime = null;
                    SaveHotFixConfig(config);
                    return true;
                }

                var mainDir = Path.Combine(new System.IO.FileInfo(Assembly.GetEntryAssembly().Location).Directory.FullName);
                var updateDir = GetUpdateDir();
                var autoUpdateExePath = Path.Combine(updateDir, "autoUpdate.exe");
                ProcessStartInfo psi = new ProcessStartInfo(autoUpdateExePath);
                psi.UseShellExecute = false;
                psi.WorkingDirectory = autoUpdateExePath.Substring(0, autoUpdateExePath.LastIndexOf(Path.DirectorySeparatorChar));
                psi.Arguments = $"install {Convert.ToBase64String(Encoding.UTF8.GetBytes(CallExeName))} {Convert.ToBase64String(Encoding.UTF8.GetBytes(updateDir))} {Convert.ToBase64String(Encoding.UTF8.GetBytes(mainDir))} {Convert.ToBase64String(Encoding.UTF8.GetBytes(updateInfo.AppName))} {Convert.ToBase64String(Encoding.UTF8.GetBytes(updateInfo.AppVersion))} {Convert.ToBase64String(Encoding.UTF8.GetBytes(string.IsNullOrEmpty(updateInfo.Desc) ? "性能调优" : updateInfo.Desc))} {Convert.ToBase64String(Encoding.UTF8.GetBytes(string.IsNullOrEmpty(updateInfo.Title) ? "版本更新" : updateInfo.Title))} {Convert.ToBase64String(Encoding.UTF8.GetBytes(updateInfo.IsForceUpdate.ToString()))} {Convert.ToBase64String(Encoding.UTF8.GetBytes(IsSkipInstall.ToString()))} {Convert.ToBase64String(Encoding.UTF8.GetBytes(string.IsNullOrEmpty(updateInfo.AppVersionName) ? updateInfo.AppVersion : updateInfo.AppVersionName))} {Convert.ToBase64String(Encoding.UTF8.GetBytes(updateInfo.downFileUrl))}";
                Process.Start(psi);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断本地是否可以安装，存在缓存文件且安装标记为未安装
        /// </summary>
        /// <param name="updateInfo"></param>
        /// <returns></returns>
        private static bool CanInstall(UpdateInfo updateInfo)
        {
            // Same test as InstallUpdate but without a launch; it still deletes a package saved
            // for another version.
            var config = LoadHotFixConfig();
            if (config != null && !config.IsInstall && config.FilePath.IsNotNullOrEmpty() && File.Exists(config.FilePath))
            {
                if (config.LastVersion != updateInfo.AppVersion)
                {
                    // 程序补丁与当前版本不相同，将修改文件状态为未安装，重新下载程序并安装
                    try
                    {
                        File.Delete(config.FilePath);
                    }
                    catch (Exception e)
                    {
                        // ignored
                    }

                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// 判断是否需要强制更新
        /// 强制更新的判断为：
        /// 1.主版本的强制更新    或者    2.当前更新包可安装
        /// </summary>
        /// <returns></returns>
        public static bool IsForceUpdate()
        {
            // Returns false until Update has stored a record with the force flag set.
            if (VersionInfo != null && VersionInfo.IsForceUpdate)
            {
                if (VersionInfo.IsMainVersion() || CanInstall(VersionInfo))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Queries the service again instead of reading VersionInfo. Returns the server's display
        /// version name only when its version is newer, and an empty string otherwise or on any
        /// exception, such as a network failure.
        /// </summary>
        public static string GetNewVersion()
        {
            try
            {
                string newVer = string.Empty;
                var updateInfo = GetUpdateInfo();
                if (updateInfo != null)
                {
                    if (HasNewVersion(updateInfo.AppVersion))
                    {
                        return updateInfo.AppVersionName;
                    }
                }
                return newVer;
            }
            catch (Exception ex)
            {
                //不抛异常，让客户端继续启动
            }
            return string.Empty;
        }

        public static bool HasNewVersion(string serverVersion)
        {
            bool re = false;
            if (string.IsNullOrWhiteSpace(serverVersion))
            {
                return re;
            }
            var clientVesion = AppVersion.VERSION_CODE;
            while (clientVesion.Split('.').Length < 4)
            {
                clientVesion += ".0";
            }

            while (serverVersion.Split('.').Length < 4)
            {
                serverVersion += ".0";
            }
            // A non-numeric part makes int.Parse throw; the exception is caught and reported as no
            // new version.
            try
            {
                var vcs = clientVesion.Split('.');
                int cm0 = int.Parse(vcs[0]);
                int cm1 = int.Parse(vcs[1]);
                int cm2 = int.Parse(vcs[2]);
                int cm3 = int.Parse(vcs[3]);
                var vss = serverVersion.Split('.');
                int xm0 = int.Parse(vss[0]);
                int xm1 = int.Parse(vss[1]);
                int xm2 = int.Parse(vss[2]);
                int xm3 = int.Parse(vss[3]);
                if ((xm0 > cm0) || (xm0 == cm0 && xm1 > cm1) || (xm0 == cm0 && xm1 == cm1 && xm2 > cm2) || (xm0 == cm0 && xm1 == cm1 && xm2 == cm2 && xm3 > cm3))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                //不抛异常，让客户端继续启动	
            }
            return false;
        }

        public static string CallExeName
        {
            get
            {
                if (string.IsNullOrEmpty(_callExeName))
                {
                    // Takes the file name after the last separator and removes .exe, so a path
                    // ending in Client.exe gives Client.
                    _callExeName = Assembly.GetEntryAssembly().Location.Substring(Assembly.GetEntryAssembly().Location.LastIndexOf(Path.DirectorySeparatorChar) + 1).Replace(".exe", "");
                }

                return _callExeName;
            }
        }


        /// <summary>
        /// Returns the string true for any non-blank minimum version, the same rule GetUpdateInfo
        /// uses.
        /// </summary>
        public static string IsForceUpdate(string minversion)
        {
            if (!string.IsNullOrWhiteSpace(minversion))
            {
                return "true";
            }

            return "false";
        }


        /// <summary>
        /// 读取补丁信息
        /// </summary>
        /// <returns></returns>
        private static HotfixConfig LoadHotFixConfig()
        {
            HotfixConfig config = null;
            try
            {
                var DefaultConfigFileName = "HotFixConfig.json";
                var json = File.ReadAllText(Path.Combine(GetUpdateDir(), DefaultConfigFileName ?? ""));
                config = JsonConvert.DeserializeObject<HotfixConfig>(json);
            }
            catch (Exception e)
            {
                // ignored
            }

            // A missing file, unreadable JSON or a null result all yield a default record with
            // IsInstall false and FilePath null, which fails the pending-package checks.
            if (config == null)
            {
                config = new HotfixConfig();
            }

            return config;
        }

        /// <summary>
        /// 保存补丁信息
        /// </summary>
        /// <param name="value"></param>
        private static void SaveHotFixConfig(HotfixConfig value)
        {
            // A null record is ignored and write errors are swallowed, so a failed save leaves the
            // old file on disk and its cancel time stays set there.
            if (value == null)
            {
                return;
            }

            try
            {
                var DefaultConfigFileName = "HotFixConfig.json";
                var file = Path.Combine(GetUpdateDir(), DefaultConfigFileName ?? "");
                var json = JsonConvert.SerializeObject(value);
                if (json != null)
                {
                    File.WriteAllText(file, json);
                }
            }
            catch (Exception e)
            {
                // ignored
            }
        }
    }
}
