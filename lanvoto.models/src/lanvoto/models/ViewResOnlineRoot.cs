/*
 * Holds a result envelope made of an info string, an int code, a status code string and a Res_Info
 * payload. No JsonProperty attributes are applied, so Newtonsoft.Json matches JSON keys to these
 * property names as they are spelled.
 */
using Newtonsoft.Json;
namespace lanvoto.models
{
    public class ViewResOnlineRoot
    {
        private string appResultOptInfo;
        private Res_Info resInfo;
        /// <summary>
        /// Stays 0 when the JSON has no code key.
        /// </summary>
        private int appResultOptCode;
        private string statusCodeValue;
        public string _APP_RESULT_OPT_INFO
        {
            get { return appResultOptInfo; }
            set { appResultOptInfo = value; }
        }
        public Res_Info res_info
        {
            get { return resInfo; }
            set { resInfo = value; }
        }
        public int _APP_RESULT_OPT_CODE
        {
            get { return appResultOptCode; }
            set { appResultOptCode = value; }
        }
        public string statusCode
        {
            get { return statusCodeValue; }
            set { statusCodeValue = value; }
        }
    }
}
