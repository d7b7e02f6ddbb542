/*
 * Holds a reply with a message read from the JSON key msg and an integer result from
 * _APP_RESULT_OPT_CODE.
 */
namespace SELMELIO.SelvaRa.Model
{
    public class UserBindingPhoneModel
    {
        private string message;

        private int result;

        [Newtonsoft.Json.JsonProperty("msg")]
        public string Message { get => message; set => message = value; }
        [Newtonsoft.Json.JsonProperty("_APP_RESULT_OPT_CODE")]
        public int Result { get => result; set => result = value; }
    }
}
