using System.Net.NetworkInformation;

namespace SELMELIO.HttpProxy
{
    public static class SELMELIOHttpWebRequest
    {
        /// <summary>网络已连接时为true</summary>
        public static bool IsConnectedToInternet()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
