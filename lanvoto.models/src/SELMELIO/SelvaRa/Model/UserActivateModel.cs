/*
 * Holds a reply with userInfo and message strings, an integer result read from
 * _APP_RESULT_OPT_CODE, and a UserModel.
 */
using SELMELIO.Models;
using Newtonsoft.Json;

namespace SELMELIO.SelvaRa.Model
{
    public class UserActivateModel
    {
        private string mUserModelInfo;

        private string mMessage;

        private int mResult;

        private UserModel mUserModel;

        [JsonProperty("userInfo")]
        public string UserModelInfo { get => mUserModelInfo; set => mUserModelInfo = value; }
        [JsonProperty("message")]
        public string Message { get => mMessage; set => mMessage = value; }
        [JsonProperty("_APP_RESULT_OPT_CODE")]
        public int Result { get => mResult; set => mResult = value; }
        /// <summary>
        /// Has no JsonProperty, so Newtonsoft matches it by its own name and does not fill it from
        /// userInfo.
        /// </summary>
        public UserModel UserModelResult { get => mUserModel; set => mUserModel = value; }
    }
 }
