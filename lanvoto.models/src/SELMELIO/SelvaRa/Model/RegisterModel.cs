/*
 * Holds a message and a code, both strings; Msg is bound by Newtonsoft to the JSON key "message"
 * rather than to its own name.
 */
namespace SELMELIO.SelvaRa.Model
{
    public class RegisterModel
    {
        private string msg;

        private string code;

        [Newtonsoft.Json.JsonProperty("message")]
        public string Msg { get => msg; set => msg = value; }
        [Newtonsoft.Json.JsonProperty("code")]
        public string Code { get => code; set => code = value; }
    }
}
