using System;
using System.Configuration;
using System.IO;
using SELMELIO.Utilities;
using SELMELIO.Logs;

namespace SELMELIO.SelvaRa.PackPorts
{
    public static class Utility
    {
        /// <summary>
        /// 记下资源状态JSON已导入 (appSettings "isOk" = "Ok"), 之后不再从服务端取资源状态
        /// </summary>
        public static void ModifyJsonFileInfo(string jsonFullName)
        {
            try
            {
                System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                config.AppSettings.Settings.Remove("isOk");
                config.AppSettings.Settings.Add("isOk", "Ok");
                config.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection("appSettings");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("ModifyJsonFileInfo " + jsonFullName + ": " + ex.Message);
            }
        }

        /// <summary>
        /// 复制文件或文件夹 (含子文件夹) 到 dest; isOverWrite 为 false 时已有的文件不覆盖
        /// </summary>
        public static bool Overwrite(string src, string dest, bool isOverWrite)
        {
            try
            {
                if (File.Exists(src))
                {
                    if (isOverWrite || !File.Exists(dest))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(dest));
                        File.Copy(src, dest, true);
                    }
                    return true;
                }
                if (!Directory.Exists(src))
                {
                    return false;
                }
                foreach (string file in Directory.GetFiles(src, "*", SearchOption.AllDirectories))
                {
                    Overwrite(file, Path.Combine(dest, file.Substring(src.Length).TrimStart('\\', '/')), isOverWrite);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("Overwrite " + src + ": " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 教材状态文件的地址: 设置 PackStateServer 的地址下的 {bookId}
        /// </summary>
        public static string SwitchApiUrl(string baseUrl, string bookId)
        {
            return baseUrl + "/" + Uri.EscapeDataString(bookId);
        }

        public static void DeleteDirectory(string path)
        {
            IOHelper.DeletePath(path);
        }
    }
}
