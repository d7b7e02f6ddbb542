using System;
using System.Configuration;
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
    }
}
