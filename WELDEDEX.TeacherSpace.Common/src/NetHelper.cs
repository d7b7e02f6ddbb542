/*
 * Static network utilities for the local machine: the first IPv4 address of the host name, the
 * physical address of the first Ethernet adapter, the Windows connected-state flag, and the ports
 * currently held by listeners. GetValidatePort builds on GetAllUsedPorts to step a wanted port
 * past occupied ones. The address methods swallow lookup failures, so callers get an empty string
 * instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace WELDEDEX.TeacherSpace.Common
{
    public class NetHelper
    {
        /// <summary>
        /// Cache for GetMacAddress; once it holds a non-blank address, later calls return it
        /// without enumerating adapters again.
        /// </summary>
        private static string MacAddress = string.Empty;

        /// <summary>
        /// Binds to the wininet export; the out parameter receives connection-type flags, which
        /// IsNetValidate discards.
        /// </summary>
        [DllImport("wininet.dll", EntryPoint = "InternetGetConnectedState")]
        public static extern bool InternetGetConnectedState(out int conState, int reader);

        public static string GetLocalIP()
        {
            try
            {
                // Resolves this machine's own name through DNS and returns the first IPv4 entry in
                // list order. IPv6 entries are passed over, and having no IPv4 entry or a lookup
                // error gives an empty string.
                IPHostEntry hostEntry = Dns.GetHostEntry(Dns.GetHostName());
                for (int index = 0; index < hostEntry.AddressList.Length; index++)
                {
                    if (hostEntry.AddressList[index].AddressFamily == AddressFamily.InterNetwork)
                    {
                        return hostEntry.AddressList[index].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return string.Empty;
        }

        public static string GetMacAddress()
        {
            if (string.IsNullOrWhiteSpace(MacAddress))
            {
                try
                {
                    foreach (NetworkInterface network in NetworkInterface.GetAllNetworkInterfaces())
                    {
                        // Only adapters of type Ethernet count, so a machine with only wireless
                        // adapters leaves the cache empty, and each later call enumerates again.
                        if (network.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                        {
                            MacAddress = network.GetPhysicalAddress().ToString();
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }
            return MacAddress;
        }

        public static bool IsNetValidate()
        {
            int i;
            return InternetGetConnectedState(out i, 0);
        }

        #region 暂时废弃
        /// <summary>
        /// 根据最后的输出地址请求获取本地本机Ip 暂时废弃
        /// </summary>
        /// <returns></returns>
        public static string GetLocalIPFromSocket()
        {
            string lanIP = string.Empty;
            try
            {
                // PC可以ping百度后这样配置端口号
                using (Socket ST = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.IP))
                {
                    // Connecting a UDP socket sends nothing; it only makes the OS choose a route,
                    // so LocalEndPoint then holds the address of the interface that would reach
                    // the host. A failed name lookup leaves lanIP empty.
                    ST.Connect("www.baidu.com", 80);
                    lanIP = (ST.LocalEndPoint as IPEndPoint).Address.ToString();
                    // 断开连接
                    ST.Close();
                }
            }
            catch (Exception ex)
            {
            }
            return lanIP;
        }
        #endregion

        /// <summary>
        /// 获取本机正在使用的所有端口
        /// </summary>
        /// <param name="containTcp"></param>
        /// <param name="containUdp"></param>
        /// <returns></returns>
        public static List<int> GetAllUsedPorts(bool containTcp = true, bool containUdp = false)
        {
            var ipProperties = IPGlobalProperties.GetIPGlobalProperties();
            var ipPorts = new List<int>();
            if (containTcp)
            {
                // Gathers only listening TCP ports, not established connections; AddRange keeps
                // any repeated port numbers.
                var tcpConnInfoArray = ipProperties.GetActiveTcpListeners().Select(p => p.Port);
                ipPorts.AddRange(tcpConnInfoArray);
            }

            if (containUdp)
            {
                var udpConnInfoArray = ipProperties.GetActiveUdpListeners().Select(p => p.Port);
                // Union also removes duplicates already in the TCP list, so the result has no
                // repeats only when UDP is included.
                ipPorts = ipPorts.Union(udpConnInfoArray).ToList();
            }
            return ipPorts;
        }
        /// <summary>
        /// 获取可用的端口
        /// </summary>
        /// <param name="port"></param>
        /// <param name="containTcp"></param>
        /// <param name="containUdp"></param>
        /// <returns></returns>
        public static int GetValidatePort(int port, bool containTcp = true, bool containUdp = false)
        {
            var ipPorts = GetAllUsedPorts(containTcp, containUdp);
            // Sorting ascending makes one pass enough: port only ever increases, so any later
            // match can only be a higher number. For example, with 8080, 8081 and 8083 in use and
            // port 8080, it becomes 8081, then 8082, and 8083 does not match, giving 8082.
            ipPorts.Sort();
            for (int i = 0; i < ipPorts.Count; i++)
            {
                if (ipPorts[i] == port)
                {
                    //端口被占用，则使用下一个端口
                    port++;
                }
            }
            return port;
        }
    }
}
