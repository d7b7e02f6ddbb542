using System.Configuration;

namespace lanvoto.utility
{
    /// <summary>
    /// 资源包相关的配置 (appSettings)
    /// </summary>
    public static class AvatarConfigMgr
    {
        public static string GetConfigValue(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
    }
}
