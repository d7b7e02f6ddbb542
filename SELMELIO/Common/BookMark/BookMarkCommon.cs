using System;
using System.Management;

namespace SELMELIO.Common.BookMark
{
    public class OperatingSystemInfo
    {
        public string Brand { get; set; }

        public string Model { get; set; }

        public string Platform { get; set; }

        public string OSVersion { get; set; }

        public string ClientId { get; set; }
    }

    public static class BookMarkCommon
    {
        /// <summary>本机的厂商、型号、id（WMI）及系统版本；取不到的为空</summary>
        public static OperatingSystemInfo GetOperatingSystemInfo()
        {
            var info = new OperatingSystemInfo
            {
                Platform = Environment.OSVersion.Platform.ToString(),
                OSVersion = Environment.OSVersion.Version.ToString()
            };
            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT Manufacturer, Model FROM Win32_ComputerSystem"))
                {
                    foreach (ManagementObject mo in searcher.Get())
                    {
                        info.Brand = mo["Manufacturer"]?.ToString();
                        info.Model = mo["Model"]?.ToString();
                    }
                }
                using (var searcher = new ManagementObjectSearcher("SELECT UUID FROM Win32_ComputerSystemProduct"))
                {
                    foreach (ManagementObject mo in searcher.Get())
                    {
                        info.ClientId = mo["UUID"]?.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                Logs.LogHelper.Instance.Error(ex);
            }
            return info;
        }
    }
}
