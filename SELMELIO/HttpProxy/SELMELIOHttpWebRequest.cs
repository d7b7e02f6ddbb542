using System.Net.NetworkInformation;

namespace SELMELIO.HttpProxy
{
    public static class SELMELIOHttpWebRequest
    {
        /// <summary>True when a network connection is up.</summary>
        public static bool IsConnectedToInternet()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
