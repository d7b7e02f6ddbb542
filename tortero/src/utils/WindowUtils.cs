/*
 * Small static helpers: one reports whether the running WPF application has an open window with a
 * given Name, and the other finds a network card's MAC address and caches it in a public field.
 */
using System;
using System.Net.NetworkInformation;

using System.Windows;
using System.Windows.Controls;


namespace IxneRix.utils
{
    public class WindowUtils
    {
        /// <summary>
        /// Stays empty until a lookup succeeds, so failed lookups are retried on later calls.
        /// </summary>
        public static string MacAddress = string.Empty;

        /// <summary>
        /// 窗口是否打开
        /// </summary>
        /// <param name="asFormName"></param>
        /// <returns></returns>
        public static bool CheckFormIsOpen(string asFormName)
        {
            bool lbIsOpen = false;

            // Scans the windows the current Application tracks and stops at the first name match.
            // No match gives false.
            foreach (System.Windows.Window Form in System.Windows.Application.Current.Windows)
            {
                if (Form.Name != null && Form.Name == asFormName)
                {
                    lbIsOpen = true;
                    break;
                }
            }
            return lbIsOpen;
        }

        public static string GetMacAddress()
        {
            if (string.IsNullOrWhiteSpace(MacAddress))
            {
                try
                {
                    foreach (var card in NetworkInterface.GetAllNetworkInterfaces())
                    {
                        // The first Ethernet interface in enumeration order wins. Its address is
                        // written as plain hex digits, such as "001122AABBCC". Errors are
                        // swallowed and leave the result empty.
                        if (card.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                        {
                            MacAddress = card.GetPhysicalAddress().ToString();
                            break;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            return MacAddress;
        }
    }
}
