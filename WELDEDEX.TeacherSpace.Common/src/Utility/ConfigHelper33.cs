/*
 * Reads and writes appSettings entries in the configuration file of the running executable.
 */
using System.Configuration;

namespace WELDEDEX.TeacherSpace.Common.Utility
{
    public class ConfigHelper33
    {
        private static readonly object syncRoot = new object();

        public static void UpdateAppsetting(string key, string value)
        {
            // The lock orders writers within this process only. Removing before adding makes the
            // call work for new and existing keys alike, and RefreshSection makes later
            // AppSettings reads see the saved value.
            lock (syncRoot)
            {
                Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                configuration.AppSettings.Settings.Remove(key);
                configuration.AppSettings.Settings.Add(key, value);
                configuration.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection("appSettings");
            }
        }


        public static string GetConfig(string key)
        {
            try
            {
                // A missing key gives null.
                return ConfigurationManager.AppSettings[key];
            }
            catch
            {
                return null;
            }
        } 
    }
}
